// Stands in for the phone the app runs on: a console that reads one command a line and prints
// the screen after each (see Phone).
using System;

namespace Device
{
	public static class Program
	{
		public static void Main(string[] args)
		{
			Phone phone = new Phone();
			Console.Write(phone.Start(args.Length > 0 ? args[0] : null));
			string line;
			while (!phone.HasQuit && (line = Console.ReadLine()) != null)
			{
				Console.WriteLine(Console.IsInputRedirected ? "\n> " + line : "");
				Console.Write(phone.Execute(line));
			}
			Environment.Exit(0);
		}
	}
}
