using System;
using System.IO;
using Device;
using LpServer;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
	/// <summary>
	/// One server stand-in for the whole run on a free port; LP_SERVER_URL points at it before the
	/// app reads it. Each test gets its own data folder (HOME) and phone.
	/// </summary>
	public static class AppFixture
	{
		private static readonly Lazy<LpServerHost> _server = new Lazy<LpServerHost>(() =>
		{
			var host = new LpServerHost(0);
			host.Start();
			Environment.SetEnvironmentVariable("LP_SERVER_URL", host.BaseUrl);
			return host;
		});

		public static LpServerHost Server => _server.Value;

		/// <summary>A fresh, empty data folder made the app's HOME.</summary>
		public static string NewHome()
		{
			_ = Server;
			string home = Path.Combine(Path.GetTempPath(), "lp-tests", Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Path.Combine(home, "Documents"));
			Environment.SetEnvironmentVariable("HOME", home);
			return home;
		}

		/// <summary>Starts the app on a new phone with an empty data folder, or the given one.</summary>
		public static Phone StartPhone(string home = null)
		{
			var phone = new Phone();
			phone.Start(home ?? NewHome());
			return phone;
		}

		/// <summary>First launch through language and city to the main screen, declining the asks.</summary>
		public static Phone StartToMainScreen(string home = null)
		{
			Phone phone = StartPhone(home);
			foreach (string line in new[] { "select 0", "tap Continue", "select 0", "tap Continue", "tap Cancel", "tap I have no code" })
			{
				if (phone.Screen().Contains("activity Frontend.Activities.MainScreenActivity\n") && !phone.Screen().Contains("dialog"))
				{
					break;
				}
				phone.Execute(line);
			}
			return phone;
		}
	}
}
