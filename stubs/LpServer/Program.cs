// Stands in for the product's loyalty server: `dotnet run --project stubs/LpServer -- PORT` serves it
// on 127.0.0.1:PORT until Ctrl+C.
using System;
using System.Threading;

namespace LpServer
{
	internal static class Program
	{
		private static int Main(string[] args)
		{
			if (args.Length != 1 || !int.TryParse(args[0], out var port))
			{
				Console.Error.WriteLine("usage: LpServer PORT");
				return 2;
			}
			using var host = new LpServerHost(port);
			host.Start();
			Console.WriteLine("LpServer listening on " + host.BaseUrl);
			using var stop = new ManualResetEventSlim();
			Console.CancelKeyPress += (sender, e) =>
			{
				e.Cancel = true;
				stop.Set();
			};
			stop.Wait();
			return 0;
		}
	}
}
