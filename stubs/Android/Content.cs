// Stands in for Android.Content (contexts, intents, dialog interfaces), Android.Content.PM and
// Android.Content.Res of Mono.Android: contexts of the stand-in device and resources read from the
// app's Resources folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.App;
using Android.Graphics;
using Android.Graphics.Drawables;

namespace Android.Content
{
	public abstract class Context : Java.Lang.Object
	{
		public const string TelephonyService = "phone";
		public const string WifiService = "wifi";
		public const string SensorService = "sensor";
		public const string ConnectivityService = "connectivity";

		private static readonly Res.Resources _resources = new Res.Resources();

		public Java.Lang.Object GetSystemService(string name)
		{
			return AndroidPlatform.GetService(name);
		}

		public ContentResolver ContentResolver { get; } = new ContentResolver();

		public Res.Resources Resources
		{
			get { return _resources; }
		}

		public Res.AssetManager Assets { get; } = new Res.AssetManager();

		public PM.ApplicationInfo ApplicationInfo
		{
			get { return new PM.ApplicationInfo(AndroidPlatform.AppAssembly.Location); }
		}

		public Context ApplicationContext
		{
			get { return (Context)AndroidPlatform.Application ?? this; }
		}

		/// <summary>Starts an activity of the app, or sends the intent outside the app when it names none.</summary>
		public void StartActivity(Intent intent)
		{
			AndroidPlatform.StartActivity(intent);
		}
	}

	public class ContextWrapper : Context
	{
	}

	public class ContentResolver : Java.Lang.Object
	{
	}

	[Flags]
	public enum ActivityFlags
	{
		SingleTop = 0x20000000,
		NewTask = 0x10000000,
		ClearTop = 0x4000000
	}

	public class Intent : Java.Lang.Object
	{
		public const string ActionView = "android.intent.action.VIEW";
		public const string ActionDial = "android.intent.action.DIAL";
		public const string ActionSendto = "android.intent.action.SENDTO";

		private readonly Dictionary<string, object> _extras = new Dictionary<string, object>();

		/// <summary>
		/// The context argument is ignored here, so the intent holds only the activity type; in
		/// Android the context supplies the package name of the component.
		/// </summary>
		public Intent(Context packageContext, Type type)
		{
			Component = type;
		}

		public Intent(string action, Android.Net.Uri uri)
		{
			Action = action;
			Data = uri;
		}

		public Intent(string action)
		{
			Action = action;
		}

		public string Action { get; }

		public Android.Net.Uri Data { get; }

		internal Type Component { get; }

		internal ActivityFlags Flags { get; private set; }

		public Intent AddFlags(ActivityFlags flags)
		{
			Flags |= flags;
			return this;
		}

		public Intent PutExtra(string name, bool value)
		{
			return Put(name, value);
		}

		public Intent PutExtra(string name, int value)
		{
			return Put(name, value);
		}

		public Intent PutExtra(string name, long value)
		{
			return Put(name, value);
		}

		public Intent PutExtra(string name, string value)
		{
			return Put(name, value);
		}

		private Intent Put(string name, object value)
		{
			_extras[name] = value;
			return this;
		}

		public string GetStringExtra(string name)
		{
			return _extras.TryGetValue(name, out object value) ? value as string : null;
		}

		public int GetIntExtra(string name, int defaultValue)
		{
			return _extras.TryGetValue(name, out object value) && value is int number ? number : defaultValue;
		}

		public bool GetBooleanExtra(string name, bool defaultValue)
		{
			return _extras.TryGetValue(name, out object value) && value is bool flag ? flag : defaultValue;
		}

		public void RemoveExtra(string name)
		{
			_extras.Remove(name);
		}

		public override string ToString()
		{
			string target = Component != null ? Component.FullName : Action + (Data != null ? " " + Data : "");
			return target + string.Concat(_extras.Select(pair => " " + pair.Key + "=" + pair.Value));
		}
	}

	public interface IDialogInterface
	{
		void Cancel();

		void Dismiss();
	}

	public class DialogClickEventArgs : EventArgs
	{
		public DialogClickEventArgs(int which)
		{
			Which = which;
		}

		public int Which { get; }
	}
}

namespace Android.Content.PM
{
	public enum ScreenOrientation
	{
		Unspecified = -1,
		Landscape = 0,
		Portrait = 1
	}

	public enum LaunchMode
	{
		Multiple = 0,
		SingleTop = 1
	}

	public class ApplicationInfo : Java.Lang.Object
	{
		internal ApplicationInfo(string sourceDir)
		{
			SourceDir = sourceDir;
		}

		public string SourceDir { get; }
	}
}

namespace Android.Content.Res
{
	public class AssetManager : Java.Lang.Object
	{
	}

	/// <summary>The app's resources: dimensions and strings of values/*.xml, drawables of drawable/.</summary>
	public class Resources : Java.Lang.Object
	{
		public class Theme : Java.Lang.Object
		{
		}

		public float GetDimension(int id)
		{
			return ResourceTable.ToPixels(ResourceTable.Value("dimen", ResourceTable.Name("Dimension", id)));
		}

		public int GetDimensionPixelSize(int id)
		{
			float pixels = GetDimension(id);
			// Negative sizes are truncated toward zero after adding 0.5, so -0.3 gives 0 and -1.6
			// gives -1; Android rounds them away from zero and never turns a nonzero value into 0,
			// giving -1 and -2.
			int size = (int)(pixels + 0.5f);
			return size == 0 && pixels > 0 ? 1 : size;
		}

		public string GetString(int id)
		{
			return ResourceTable.Value("string", ResourceTable.Name("String", id));
		}

		/// <summary>A PNG drawable; its bitmap has the size written in the PNG header.</summary>
		public Drawable GetDrawable(int id, Theme theme)
		{
			// This stub reads only PNG files and ignores the theme, and the bitmap keeps the pixel
			// size written in the header; Android also loads XML, JPEG and other drawables, and
			// scales a drawable/ bitmap from mdpi to the screen density.
			string path = ResourceTable.File("drawable", "Drawable", id, ".png");
			byte[] header = new byte[24];
			using (FileStream stream = File.OpenRead(path))
			{
				if (stream.Read(header, 0, 24) < 24 || header[1] != 'P' || header[2] != 'N' || header[3] != 'G')
				{
					throw new InvalidDataException(path + " is not a PNG file");
				}
			}
			return new BitmapDrawable(new Bitmap(BigEndian(header, 16), BigEndian(header, 20)));
		}

		private static int BigEndian(byte[] bytes, int offset)
		{
			return (bytes[offset] << 24) | (bytes[offset + 1] << 16) | (bytes[offset + 2] << 8) | bytes[offset + 3];
		}
	}
}
