using System;
using System.IO;
using System.Threading;
using BackendLibrary;
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Backend.TasksFolder;
using BackendLibrary.Utils.i18n;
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
			// The engine blocks a worker on each request; on a 2-core machine the pool would grow slowly.
			ThreadPool.SetMinThreads(16, 16);
			var host = new LpServerHost(0);
			host.Start();
			Environment.SetEnvironmentVariable("LP_SERVER_URL", host.BaseUrl);
			return host;
		});

		public static LpServerHost Server => _server.Value;

		/// <summary>
		/// A fresh, empty data folder made the app's HOME, after the previous test's app is closed
		/// (so it saves into its own folder) and its loaded texts are dropped.
		/// </summary>
		public static string NewHome()
		{
			_ = Server;
			if (LpBackend.Instance != null && LpBackend.IsEngineRunning())
			{
				LpBackend.Instance.OnApplicationClosed();
			}
			I18N.SetTextSource(null);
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

		/// <summary>First launch: first language and city, no restore, no promo code, to the main screen.</summary>
		public static Phone StartToMainScreen(string home = null)
		{
			Phone phone = StartPhone(home);
			Walk(phone, "[Continue]", "tap Continue", "[Continue]", "tap Continue", "[Cancel]", "tap Cancel",
				"[I have no code]", "tap I have no code", "bonusCardButton", "screen");
			return phone;
		}

		/// <summary>Pairs of a text to wait for on the screen and the command to type then.</summary>
		public static void Walk(Phone phone, params string[] textThenCommand)
		{
			for (int i = 0; i < textThenCommand.Length; i += 2)
			{
				WaitFor(phone, textThenCommand[i]);
				phone.Execute(textThenCommand[i + 1]);
			}
		}

		/// <summary>
		/// Waits until the phone's screen shows the text (the engine's worker may still be talking to
		/// the server when the UI settles) and returns the screen.
		/// </summary>
		public static string WaitFor(Phone phone, string text, int seconds = 30)
		{
			DateTime end = DateTime.UtcNow.AddSeconds(seconds);
			string screen = phone.Screen();
			while (!screen.Contains(text) && DateTime.UtcNow < end)
			{
				Thread.Sleep(100);
				screen = phone.Execute("screen");
			}
			Assert.Contains(text, screen);
			return screen;
		}

		/// <summary>
		/// Schedules a task on the running engine, waits for it to end and for the phone to settle;
		/// returns true when it succeeded, false when it failed.
		/// </summary>
		public static bool RunTask(Phone phone, Task task)
		{
			var done = new ManualResetEventSlim();
			bool succeeded = false;
			Action success = task.SuccessContinuationAction;
			Action fail = task.FailContinuationAction;
			task.SuccessContinuationAction = () => { succeeded = true; success?.Invoke(); done.Set(); };
			task.FailContinuationAction = () => { fail?.Invoke(); done.Set(); };
			Engine.ScheduleTask(task);
			Assert.True(done.Wait(TimeSpan.FromSeconds(60)), "task did not end: " + task);
			phone.Execute("screen");
			return succeeded;
		}
	}
}
