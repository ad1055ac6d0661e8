// Stands in for the phone the app runs on: it starts the app as Android would and passes typed
// user input (taps, typing, Back, Home, `am start`) to the stand-in platform, printing the screen.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using Android.App;
using Android.Content;

namespace Device
{
	/// <summary>The stand-in phone: one command line in, the settled screen out.</summary>
	public class Phone
	{
		private const string Usage = "commands: tap ID, type ID TEXT, select N, back, home, start ACTIVITY [NAME=VALUE]..., screen, quit";

		private Assembly _app;
		private int _toasts;
		private int _intents;
		private int _crashes;

		/// <summary>Quiet time that counts as settled after a command.</summary>
		public int QuietMillis { get; set; } = 300;

		/// <summary>Quiet time that counts as settled after the launch.</summary>
		public int StartQuietMillis { get; set; } = 1000;

		public int TimeoutMillis { get; set; } = 30000;

		public bool HasQuit { get; private set; }

		/// <summary>
		/// Points HOME at dataDir (default: a folder in the temp dir) and makes the app's files folder
		/// (the Personal folder under it), creates the app's [Application] class, calls OnCreate, starts the MainLauncher activity and returns the screen.
		/// </summary>
		public string Start(string dataDir)
		{
			string folder = Path.GetFullPath(dataDir ?? Path.Combine(Path.GetTempPath(), "lp-phone"));
			Directory.CreateDirectory(folder);
			Environment.SetEnvironmentVariable("HOME", folder);
			Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.DoNotVerify));
			_app = Assembly.Load("Frontend");
			Type applicationType = _app.GetTypes().First(type => type.IsDefined(typeof(ApplicationAttribute), false));
			Type launcher = _app.GetTypes().First(type => type.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
			AndroidPlatform.Reset();
			AndroidPlatform.AppAssembly = _app;
			Application application = AndroidPlatform.Invoke(() =>
			{
				Application created = (Application)Activator.CreateInstance(applicationType, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public,
					null, new object[] { IntPtr.Zero, Android.Runtime.JniHandleOwnership.DoNotTransfer }, null);
				created.OnCreate();
				return created;
			});
			_toasts = _intents = _crashes = 0;
			AndroidPlatform.StartActivity(new Intent(application, launcher).AddFlags(ActivityFlags.NewTask));
			Settle(StartQuietMillis);
			return Screen();
		}

		/// <summary>Runs one command, waits until the app settles and returns the screen.</summary>
		public string Execute(string line)
		{
			string[] words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
			string rest = words.Length > 1 ? words[1].Trim() : "";
			_toasts = AndroidPlatform.Toasts.Count;
			_intents = AndroidPlatform.SentIntents.Count;
			_crashes = AndroidPlatform.Crashes.Count;
			string error = null;
			switch (words.FirstOrDefault())
			{
				case "tap":
					error = AndroidPlatform.Tap(rest) ? null : "no view or button \"" + rest + "\"";
					break;
				case "type":
					string[] parts = rest.Split(' ', 2);
					error = AndroidPlatform.Type(parts[0], parts.Length > 1 ? parts[1] : "") ? null : "no text field or rating bar \"" + parts[0] + "\"";
					break;
				case "select":
					error = int.TryParse(rest, out int index) && AndroidPlatform.Select(index) ? null : "no list item " + rest;
					break;
				case "back":
					AndroidPlatform.PressBack();
					break;
				case "home":
					AndroidPlatform.PressHome();
					break;
				case "start":
					error = StartActivity(rest.Split(' ', StringSplitOptions.RemoveEmptyEntries));
					break;
				case "screen":
					break;
				case "quit":
					HasQuit = true;
					return "bye\n";
				default:
					error = Usage;
					break;
			}
			Settle(QuietMillis);
			return (error != null ? error + "\n" : "") + Screen();
		}

		/// <summary>The screen, then the toasts, outside intents and crashes since the last command.</summary>
		public string Screen()
		{
			StringBuilder text = new StringBuilder(AndroidPlatform.DumpScreen());
			foreach (string toast in AndroidPlatform.Toasts.Skip(_toasts))
			{
				text.Append("toast \"").Append(toast).AppendLine("\"");
			}
			foreach (Intent intent in AndroidPlatform.SentIntents.Skip(_intents))
			{
				text.Append("intent ").AppendLine(intent.ToString());
			}
			foreach (Exception crash in AndroidPlatform.Crashes.Skip(_crashes))
			{
				text.Append("crash ").Append(crash.GetType().FullName).Append(": ").AppendLine(crash.Message);
			}
			return text.ToString();
		}

		/// <summary>As `am start`: the activity by (full) class name, extras true/false, digits or text.</summary>
		private string StartActivity(string[] words)
		{
			Type type = _app.GetTypes().FirstOrDefault(candidate => typeof(Activity).IsAssignableFrom(candidate) && words.Length > 0 &&
				(string.Equals(candidate.FullName, words[0], StringComparison.OrdinalIgnoreCase) || string.Equals(candidate.Name, words[0], StringComparison.OrdinalIgnoreCase)));
			if (type == null)
			{
				return "no activity \"" + words.FirstOrDefault() + "\"";
			}
			Intent intent = new Intent(AndroidPlatform.Application, type).AddFlags(ActivityFlags.NewTask);
			foreach (string[] extra in words.Skip(1).Select(word => word.Split('=', 2)).Where(extra => extra.Length == 2))
			{
				if (bool.TryParse(extra[1], out bool flag))
				{
					intent.PutExtra(extra[0], flag);
				}
				else if (extra[1].All(char.IsDigit) && int.TryParse(extra[1], out int number))
				{
					intent.PutExtra(extra[0], number);
				}
				else
				{
					intent.PutExtra(extra[0], extra[1]);
				}
			}
			AndroidPlatform.StartActivity(intent);
			return null;
		}

		private void Settle(int quietMillis)
		{
			long deadline = Environment.TickCount64 + TimeoutMillis;
			while (!AndroidPlatform.IsIdle(quietMillis) && Environment.TickCount64 < deadline)
			{
				Thread.Sleep(20);
			}
		}
	}
}
