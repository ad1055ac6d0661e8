// Stands in for the Android OS around the app: the UI thread's message loop, the activity manager
// (back stack and lifecycle), the window manager (dialogs), toasts, intents leaving the app, logcat,
// the system services and the device identity, plus the app's resource table.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using Android.Content;
using Android.Content.PM;
using Android.Support.V7.App;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Android.App
{
	/// <summary>
	/// The stand-in device as the phone program and tests see it: its UI loop, back stack, open
	/// dialogs, toasts, intents sent outside the app, crashes, identity and screen.
	/// </summary>
	public static class AndroidPlatform
	{
		private static readonly object _lock = new object();
		private static readonly BlockingCollection<(Action Action, bool Quiet)> _queue = new BlockingCollection<(Action, bool)>();
		private static readonly List<Activity> _stack = new List<Activity>();
		private static readonly List<Dialog> _dialogs = new List<Dialog>();
		private static readonly List<string> _toasts = new List<string>();
		private static readonly List<string> _logcat = new List<string>();
		private static readonly List<Intent> _sentIntents = new List<Intent>();
		private static readonly List<Exception> _crashes = new List<Exception>();
		/// <summary>
		/// Only these four names give a service here, and any other name gives null; Android also
		/// answers other names, such as the window, alarm and location services.
		/// </summary>
		private static readonly Dictionary<string, Java.Lang.Object> _services = new Dictionary<string, Java.Lang.Object>
		{
			[Context.TelephonyService] = new Android.Telephony.TelephonyManager(),
			[Context.WifiService] = new Android.Net.Wifi.WifiManager(),
			[Context.SensorService] = new Android.Hardware.SensorManager(),
			[Context.ConnectivityService] = new Android.Net.ConnectivityManager()
		};
		private static Thread _thread;
		private static Assembly _appAssembly;
		private static int _pending;
		private static int _outstanding;
		private static long _lastWork;

		public static string DeviceId { get; set; } = "358240051111110";
		public static string OperatorName { get; set; } = "StandIn Mobile";
		public static string SimSerial { get; set; } = "8970199000000000001";
		public static string MacAddress { get; set; } = "02:00:00:4c:50:01";
		public static string AndroidId { get; set; } = "9774d56d682e549c";
		public static bool NetworkConnected { get; set; } = true;
		public static bool WifiConnected { get; set; } = true;
		public static bool WifiEnabled { get; set; } = true;
		public static int ScreenWidth { get; set; } = 1080;
		public static int ScreenHeight { get; set; } = 1920;
		public static float Density { get; set; } = 3f;

		public static Application Application { get; internal set; }

		/// <summary>The app's assembly (the one holding the [Application] class); its folder holds Resources/.</summary>
		public static Assembly AppAssembly
		{
			get { return _appAssembly ??= AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(assembly => ApplicationClass(assembly) != null); }
			set { _appAssembly = value; }
		}

		/// <summary>True after the Home key until an activity is started again.</summary>
		public static bool InBackground { get; private set; }

		public static bool IsUiThread
		{
			get { return Thread.CurrentThread == _thread; }
		}

		public static Activity TopActivity
		{
			get { return Locked(() => _stack.LastOrDefault()); }
		}

		public static IReadOnlyList<Activity> Activities
		{
			get { return Locked(() => _stack.ToList()); }
		}

		public static IReadOnlyList<Dialog> Dialogs
		{
			get { return Locked(() => _dialogs.ToList()); }
		}

		public static IReadOnlyList<string> Toasts
		{
			get { return Locked(() => _toasts.ToList()); }
		}

		/// <summary>Intents that named no activity of the app (URLs, calls, SMS, settings).</summary>
		public static IReadOnlyList<Intent> SentIntents
		{
			get { return Locked(() => _sentIntents.ToList()); }
		}

		/// <summary>Exceptions thrown on the UI thread.</summary>
		public static IReadOnlyList<Exception> Crashes
		{
			get { return Locked(() => _crashes.ToList()); }
		}

		public static IReadOnlyList<string> Logcat
		{
			get { return Locked(() => _logcat.ToList()); }
		}

		internal static Type ApplicationClass(Assembly assembly)
		{
			try
			{
				return assembly.IsDynamic ? null : assembly.GetTypes().FirstOrDefault(type => type.IsDefined(typeof(ApplicationAttribute), false));
			}
			catch (ReflectionTypeLoadException)
			{
				return null;
			}
		}

		/// <summary>Forgets the activities, windows and records of an earlier run (the UI loop stays).</summary>
		public static void Reset()
		{
			Invoke(() =>
			{
				lock (_lock)
				{
					_stack.Clear();
					_dialogs.Clear();
					_toasts.Clear();
					_sentIntents.Clear();
					_crashes.Clear();
					_logcat.Clear();
				}
				InBackground = false;
				Application = null;
				Android.Runtime.AndroidEnvironment.Clear();
				ResourceTable.Clear();
				return true;
			});
		}

		public static void Post(Action action)
		{
			Enqueue(action, false);
		}

		/// <summary>Posts the action after the delay; the device counts it as pending work until then.</summary>
		public static void PostDelayed(Action action, int delayMillis)
		{
			Interlocked.Increment(ref _pending);
			Task.Delay(delayMillis).ContinueWith(task =>
			{
				Post(action);
				Interlocked.Decrement(ref _pending);
			});
		}

		/// <summary>Runs the function on the UI thread and waits for it; this counts as no work of the app.</summary>
		public static T Invoke<T>(Func<T> func)
		{
			if (IsUiThread)
			{
				return func();
			}
			T result = default;
			ExceptionDispatchInfo error = null;
			ManualResetEventSlim done = new ManualResetEventSlim();
			Enqueue(() =>
			{
				try
				{
					result = func();
				}
				catch (Exception exception)
				{
					error = ExceptionDispatchInfo.Capture(exception);
				}
				done.Set();
			}, true);
			// An unresponsive UI thread is reported only to this waiting caller, as a
			// TimeoutException after 30 seconds; Android raises an ANR when input goes unanswered
			// for 5 seconds.
			if (!done.Wait(30000))
			{
				throw new TimeoutException("The UI thread does not answer (ANR)");
			}
			error?.Throw();
			return result;
		}

		/// <summary>Nothing queued, running or pending (delayed posts, sleeps), and no work for quietMillis.</summary>
		public static bool IsIdle(int quietMillis)
		{
			return Volatile.Read(ref _outstanding) == 0 && Volatile.Read(ref _pending) == 0 &&
				System.Environment.TickCount64 - Interlocked.Read(ref _lastWork) >= quietMillis;
		}

		internal static void Busy(Action work)
		{
			Interlocked.Increment(ref _pending);
			try
			{
				work();
			}
			finally
			{
				Interlocked.Exchange(ref _lastWork, System.Environment.TickCount64);
				Interlocked.Decrement(ref _pending);
			}
		}

		private static void Enqueue(Action action, bool quiet)
		{
			lock (_queue)
			{
				if (_thread == null)
				{
					_thread = new Thread(Loop) { IsBackground = true, Name = "main" };
					_thread.Start();
				}
			}
			Interlocked.Increment(ref _outstanding);
			_queue.Add((action, quiet));
		}

		private static void Loop()
		{
			foreach ((Action action, bool quiet) in _queue.GetConsumingEnumerable())
			{
				try
				{
					action();
				}
				catch (Exception exception)
				{
					// In Android an uncaught exception on the main thread ends the app's process;
					// here it is recorded, and the loop goes on running the queued actions.
					Crash(exception);
				}
				finally
				{
					if (!quiet)
					{
						Interlocked.Exchange(ref _lastWork, System.Environment.TickCount64);
					}
					Interlocked.Decrement(ref _outstanding);
				}
			}
		}

		/// <summary>An exception on the UI thread goes to AndroidEnvironment.UnhandledExceptionRaiser.</summary>
		private static void Crash(Exception exception)
		{
			Locked(() => _crashes.Add(exception));
			Log("E/AndroidRuntime: FATAL EXCEPTION: main " + exception);
			try
			{
				Android.Runtime.AndroidEnvironment.Raise(Application, exception);
			}
			catch (Exception handlerException)
			{
				Locked(() => _crashes.Add(handlerException));
			}
		}

		private static T Locked<T>(Func<T> func)
		{
			lock (_lock)
			{
				return func();
			}
		}

		private static void Locked(Action action)
		{
			lock (_lock)
			{
				action();
			}
		}

		internal static void Log(string line)
		{
			Locked(() =>
			{
				_logcat.Add(line);
				if (_logcat.Count > 1000)
				{
					_logcat.RemoveAt(0);
				}
			});
		}

		internal static void AddToast(string text)
		{
			Locked(() => _toasts.Add(text));
		}

		internal static Java.Lang.Object GetService(string name)
		{
			return _services.TryGetValue(name, out Java.Lang.Object service) ? service : null;
		}

		/// <summary>Starts the intent's activity on the UI thread, or records an intent that leaves the app.</summary>
		public static void StartActivity(Intent intent)
		{
			if (intent.Component == null)
			{
				Locked(() => _sentIntents.Add(intent));
			}
			else
			{
				Post(() => Launch(intent));
			}
		}

		private static bool Has(ActivityFlags flags, ActivityFlags flag)
		{
			return (flags & flag) != 0;
		}

		private static void Launch(Intent intent)
		{
			Type type = intent.Component;
			ActivityAttribute attribute = type.GetCustomAttribute<ActivityAttribute>();
			bool singleTop = Has(intent.Flags, ActivityFlags.SingleTop) || attribute?.LaunchMode == LaunchMode.SingleTop;
			bool fromBackground = InBackground;
			InBackground = false;
			if (Has(intent.Flags, ActivityFlags.ClearTop))
			{
				int index = Locked(() => _stack.FindLastIndex(activity => activity.GetType() == type));
				while (index >= 0 && Locked(() => _stack.Count) > index + 1)
				{
					Destroy(TopActivity);
				}
				if (index >= 0 && !singleTop)
				{
					Destroy(TopActivity);
				}
			}
			Activity top = TopActivity;
			if (top != null && top.GetType() == type && (singleTop || fromBackground))
			{
				top.PerformPause(false);
				top.PerformNewIntent(intent);
				top.PerformResume();
				return;
			}
			if (top != null && fromBackground && attribute?.MainLauncher == true)
			{
				top.PerformResume();
				return;
			}
			top?.PerformPause(true);
			Activity created = (Activity)Activator.CreateInstance(type);
			created.Intent = intent;
			Locked(() => _stack.Add(created));
			created.PerformCreate();
			if (top != null && top.GetType().GetCustomAttribute<ActivityAttribute>()?.NoHistory == true)
			{
				Destroy(top);
			}
		}

		internal static void Remove(Activity activity)
		{
			if (!Locked(() => _stack.Contains(activity)))
			{
				return;
			}
			bool wasTop = activity == TopActivity;
			Destroy(activity);
			if (wasTop && !InBackground)
			{
				TopActivity?.PerformResume();
			}
		}

		private static void Destroy(Activity activity)
		{
			Locked(() =>
			{
				_stack.Remove(activity);
				_dialogs.RemoveAll(dialog => dialog.Owner == activity);
			});
			activity.PerformDestroy();
		}

		internal static void ShowDialog(Dialog dialog)
		{
			Locked(() =>
			{
				if (dialog.Owner == null || !_stack.Contains(dialog.Owner))
				{
					// Android throws WindowManager.BadTokenException here; this stub throws an
					// InvalidOperationException that only carries that name in its message.
					throw new InvalidOperationException("BadTokenException: Unable to add window -- is your activity running?");
				}
				if (!_dialogs.Contains(dialog))
				{
					_dialogs.Add(dialog);
				}
			});
		}

		internal static bool RemoveDialog(Dialog dialog)
		{
			return Locked(() => _dialogs.Remove(dialog));
		}

		/// <summary>Back: cancels the top dialog if it is cancelable, else the top activity's OnBackPressed.</summary>
		public static void PressBack()
		{
			Post(() =>
			{
				Dialog dialog = FocusedDialog();
				if (dialog != null)
				{
					if (dialog.Cancelable)
					{
						dialog.Cancel();
					}
				}
				else if (!InBackground)
				{
					TopActivity?.OnBackPressed();
				}
			});
		}

		/// <summary>Home: OnUserLeaveHint and OnPause of the top activity; the app goes to the background.</summary>
		public static void PressHome()
		{
			Post(() =>
			{
				Activity top = TopActivity;
				if (top == null || InBackground)
				{
					return;
				}
				top.PerformUserLeaveHint();
				InBackground = true;
				top.PerformPause(true);
				if (top.GetType().GetCustomAttribute<ActivityAttribute>()?.NoHistory == true)
				{
					top.Finish();
				}
			});
		}

		private static Dialog FocusedDialog()
		{
			Activity top = TopActivity;
			return InBackground || top == null ? null : Locked(() => _dialogs.LastOrDefault(dialog => dialog.Owner == top));
		}

		/// <summary>Clicks the view (id name or #N of the screen) or dialog button (its text) in front.</summary>
		public static bool Tap(string target)
		{
			return Invoke(() =>
			{
				Dialog dialog = FocusedDialog();
				AlertDialog alert = dialog as AlertDialog;
				int button = alert?.Buttons.FindIndex(item => !string.IsNullOrEmpty(item.Text) && string.Equals(item.Text, target, StringComparison.OrdinalIgnoreCase)) ?? -1;
				if (button >= 0)
				{
					Post(() => alert.Click(button));
					return true;
				}
				View view = FindView(dialog, target);
				if (view != null)
				{
					Post(() => view.PerformClick());
					return true;
				}
				AppCompatActivity activity = TopActivity as AppCompatActivity;
				if (dialog == null && target == "up" && activity?.SupportActionBar.HomeAsUp == true)
				{
					Post(() => activity.OnOptionsItemSelected(new MenuItem(Android.Resource.Id.Home)));
					return true;
				}
				return false;
			});
		}

		/// <summary>Types into a text field, or sets a rating bar's stars.</summary>
		public static bool Type(string target, string text)
		{
			return Invoke(() =>
			{
				View view = FindView(FocusedDialog(), target);
				if (view is EditText field)
				{
					field.Text = text;
				}
				else if (view is RatingBar bar)
				{
					bar.Rating = float.Parse(text, CultureInfo.InvariantCulture);
				}
				return view is EditText || view is RatingBar;
			});
		}

		/// <summary>Picks item N of the single-choice list of the dialog in front.</summary>
		public static bool Select(int index)
		{
			return Invoke(() =>
			{
				AlertDialog alert = FocusedDialog() as AlertDialog;
				if (alert?.Items == null || index < 0 || index >= alert.Items.Length)
				{
					return false;
				}
				Post(() => alert.Select(index));
				return true;
			});
		}

		private static View FindView(Dialog dialog, string target)
		{
			View root = dialog != null ? dialog.Content : InBackground ? null : TopActivity?.ContentView;
			return Walk(root, 0, new int[1]).FirstOrDefault(item => string.Equals(item.Name, target, StringComparison.OrdinalIgnoreCase)
				|| item.View is Button button && string.Equals(button.Text, target, StringComparison.OrdinalIgnoreCase)).View;
		}

		/// <summary>
		/// The views worth showing, in order: those with an id (by its name), text or input; a view
		/// without an id that takes input is named #N. Children of hidden views are left out.
		/// </summary>
		private static IEnumerable<(View View, int Depth, string Name)> Walk(View view, int depth, int[] counter)
		{
			if (view == null)
			{
				yield break;
			}
			string name = view.Id != 0 ? ResourceTable.Name("Id", view.Id) : null;
			bool input = view.IsClickable || view is EditText || view is RatingBar;
			if (name != null || input || view is ProgressBar || view is TextView text && text.Text.Length > 0)
			{
				yield return (view, depth, name ?? (input ? "#" + ++counter[0] : "-"));
				depth++;
			}
			if (view.Visibility != ViewStates.Visible)
			{
				yield break;
			}
			foreach (View child in view.Children.ToList())
			{
				foreach ((View, int, string) item in Walk(child, depth, counter))
				{
					yield return item;
				}
			}
		}

		/// <summary>The screen as text: the top activity and its views, its dialogs, and the back stack.</summary>
		public static string DumpScreen()
		{
			return Invoke(() =>
			{
				StringBuilder text = new StringBuilder();
				Activity top = TopActivity;
				if (top == null || InBackground)
				{
					return "home screen" + (top == null ? "" : " (app in background: " + top.GetType().Name + ")") + "\n";
				}
				ActionBar bar = (top as AppCompatActivity)?.SupportActionBar;
				text.Append("activity ").Append(top.GetType().FullName);
				if (bar?.IsShowing == true && (!string.IsNullOrEmpty(bar.Title) || bar.HomeAsUp))
				{
					text.Append(" | bar ").Append(Quote(bar.Title)).Append(bar.HomeAsUp ? " [up]" : "");
				}
				text.AppendLine();
				Describe(text, top.ContentView);
				foreach (Dialog dialog in Dialogs.Where(dialog => dialog.Owner == top))
				{
					AlertDialog alert = dialog as AlertDialog;
					text.AppendLine("dialog");
					if (alert?.Title != null)
					{
						text.Append("  title ").AppendLine(Quote(alert.Title));
					}
					if (alert?.Message != null)
					{
						text.Append("  message ").AppendLine(Quote(alert.Message));
					}
					Describe(text, dialog.Content);
					for (int i = 0; i < (alert?.Items?.Length ?? 0); i++)
					{
						text.Append("  item ").Append(i).Append(' ').Append(Quote(alert.Items[i])).AppendLine(i == alert.CheckedItem ? " (selected)" : "");
					}
					string buttons = string.Concat(alert?.Buttons.Where(button => !string.IsNullOrEmpty(button.Text)).Select(button => " [" + button.Text + "]") ?? new string[0]);
					if (buttons.Length > 0)
					{
						text.Append("  buttons").AppendLine(buttons);
					}
				}
				text.Append("stack ").AppendLine(string.Join(" > ", Activities.Select(activity => activity.GetType().Name)));
				return text.ToString();
			});
		}

		private static void Describe(StringBuilder text, View root)
		{
			foreach ((View view, int depth, string name) in Walk(root, 1, new int[1]))
			{
				text.Append(' ', depth * 2).Append(name).Append(' ').Append(view.GetType().Name);
				if (view is CheckBox box)
				{
					text.Append(box.Checked ? " [x]" : " [ ]");
				}
				if (view is TextView label)
				{
					text.Append(' ').Append(Quote(label.Text));
				}
				if (view is EditText field && !string.IsNullOrEmpty(field.Hint))
				{
					text.Append(" hint ").Append(Quote(field.Hint));
				}
				if (view is RatingBar bar)
				{
					text.Append(' ').Append(bar.Rating.ToString(CultureInfo.InvariantCulture)).Append('/').Append(bar.NumStars);
				}
				if (view is ProgressBar progress)
				{
					text.Append(' ').Append(progress.Progress).Append('%');
				}
				text.AppendLine(view.Visibility == ViewStates.Visible ? "" : " (" + view.Visibility.ToString().ToLowerInvariant() + ")");
			}
		}

		private static string Quote(string text)
		{
			return "\"" + (text ?? "").Replace("\n", "\\n") + "\"";
		}

		private sealed class MenuItem : Java.Lang.Object, IMenuItem
		{
			public MenuItem(int itemId)
			{
				ItemId = itemId;
			}

			public int ItemId { get; }
		}
	}

	/// <summary>The app's resource ids (its Resource class by reflection) and files under Resources/.</summary>
	internal static class ResourceTable
	{
		internal const string AndroidNs = "http://schemas.android.com/apk/res/android";

		private static readonly Dictionary<string, Dictionary<string, int>> _ids = new Dictionary<string, Dictionary<string, int>>();
		private static readonly Dictionary<string, string> _platformValues = new Dictionary<string, string>
		{
			["integer/config_shortAnimTime"] = "200",
			["integer/config_mediumAnimTime"] = "400",
			["integer/config_longAnimTime"] = "500"
		};
		private static Dictionary<string, string> _values;
		private static int _nextId = 0x7f7f0000;

		internal static void Clear()
		{
			lock (_ids)
			{
				_ids.Clear();
				_values = null;
			}
		}

		private static Dictionary<string, int> Ids(string kind)
		{
			lock (_ids)
			{
				if (!_ids.TryGetValue(kind, out Dictionary<string, int> ids))
				{
					Assembly app = AndroidPlatform.AppAssembly;
					Type resource = app?.GetType(AndroidPlatform.ApplicationClass(app)?.Namespace + ".Resource");
					FieldInfo[] fields = resource?.GetNestedType(kind)?.GetFields(BindingFlags.Public | BindingFlags.Static) ?? new FieldInfo[0];
					ids = fields.ToDictionary(field => field.Name, field => (int)field.GetValue(null));
					_ids[kind] = ids;
				}
				return ids;
			}
		}

		/// <summary>The id of a name; a name the Resource class lacks gets a new id (and a logcat line).</summary>
		internal static int Id(string kind, string name)
		{
			Dictionary<string, int> ids = Ids(kind);
			lock (_ids)
			{
				if (!ids.TryGetValue(name, out int id))
				{
					ids[name] = id = ++_nextId;
					AndroidPlatform.Log("W/Resources: no " + kind + "." + name + " in the Resource class");
				}
				return id;
			}
		}

		internal static string Name(string kind, int id)
		{
			lock (_ids)
			{
				return Ids(kind).FirstOrDefault(pair => pair.Value == id).Key;
			}
		}

		internal static string File(string folder, string kind, int id, string extension)
		{
			string name = Name(kind, id) ?? throw new KeyNotFoundException("Resource ID #0x" + id.ToString("x") + " is no " + kind);
			return Path.Combine(Path.GetDirectoryName(AndroidPlatform.AppAssembly.Location), "Resources", folder, name + extension);
		}

		/// <summary>A value of Resources/values/*.xml, e.g. Value("string", "app_name").</summary>
		internal static string Value(string type, string name)
		{
			lock (_ids)
			{
				_values ??= LoadValues();
				return _values.TryGetValue(type + "/" + name, out string value) ? value : throw new KeyNotFoundException("No resource " + type + "/" + name);
			}
		}

		private static Dictionary<string, string> LoadValues()
		{
			Dictionary<string, string> values = new Dictionary<string, string>(_platformValues);
			string folder = Path.Combine(Path.GetDirectoryName(AndroidPlatform.AppAssembly.Location), "Resources", "values");
			foreach (string file in Directory.Exists(folder) ? Directory.GetFiles(folder, "*.xml") : new string[0])
			{
				foreach (XElement element in XDocument.Load(file).Root.Elements().Where(element => element.Attribute("name") != null))
				{
					string value = element.Value.Trim();
					if (element.Name.LocalName == "string")
					{
						value = Regex.Replace(value.Length > 1 && value[0] == '"' && value[^1] == '"' ? value[1..^1] : value, @"\\(u[0-9a-fA-F]{4}|.)", match =>
							match.Groups[1].Value.Length == 5 ? ((char)Convert.ToInt32(match.Groups[1].Value.Substring(1), 16)).ToString()
							: match.Groups[1].Value == "n" ? "\n" : match.Groups[1].Value);
					}
					values[element.Name.LocalName + "/" + element.Attribute("name").Value] = value;
				}
			}
			return values;
		}

		/// <summary>Follows @string/, @dimen/, @integer/ and @android:integer/ references; other text stays.</summary>
		internal static string Resolve(string value)
		{
			Match match = Regex.Match(value, @"^@(?:android:)?(string|dimen|integer)/(\w+)$");
			return match.Success ? Value(match.Groups[1].Value, match.Groups[2].Value) : value;
		}

		/// <summary>Pixels of a dimension such as "16dp", "14sp", "12pt" or "@dimen/x".</summary>
		internal static float ToPixels(string dimension)
		{
			Match match = Regex.Match(Resolve(dimension), @"^(-?[\d.]+)(px|dp|dip|sp|pt|in|mm)$");
			if (!match.Success)
			{
				throw new FormatException("Not a dimension: " + dimension);
			}
			string unit = match.Groups[2].Value;
			return ToPixels(float.Parse(match.Groups[1].Value, CultureInfo.InvariantCulture), unit == "dp" ? ComplexUnitType.Dip
				: (ComplexUnitType)Enum.Parse(typeof(ComplexUnitType), unit, true));
		}

		internal static float ToPixels(float value, ComplexUnitType unit)
		{
			float dpi = 160 * AndroidPlatform.Density;
			switch (unit)
			{
				case ComplexUnitType.Px:
					return value;
				// pt, in and mm are based here on 160 × Density, which is 480 at the default
				// density of 3; Android bases them on the display's physical xdpi.
				case ComplexUnitType.Pt:
					return value * dpi / 72;
				case ComplexUnitType.In:
					return value * dpi;
				case ComplexUnitType.Mm:
					return value * dpi / 25.4f;
				// sp is scaled by Density alone; Android scales sp by the scaled density, which
				// also includes the user's font scale.
				default:
					return value * AndroidPlatform.Density;
			}
		}
	}
}
