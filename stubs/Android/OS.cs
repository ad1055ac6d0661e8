// Stands in for Android.OS, Android.Util, Android.Graphics and Android.Graphics.Drawables of
// Mono.Android: bundles, the build values of the stand-in device, the main looper, logcat,
// colours, typefaces and bitmaps (sizes only, nothing is drawn).
using System;
using System.Collections.Generic;
using System.IO;
using Android.App;

namespace Android.OS
{
	public sealed class Bundle : Java.Lang.Object
	{
		private readonly Dictionary<string, long> _longs = new Dictionary<string, long>();

		public void PutLong(string key, long value)
		{
			_longs[key] = value;
		}

		public long GetLong(string key)
		{
			return _longs.TryGetValue(key, out long value) ? value : 0;
		}
	}

	public enum BuildVersionCodes
	{
		Gingerbread = 9,
		IceCreamSandwich = 14,
		Kitkat = 19,
		Lollipop = 21,
		M = 23,
		N = 24,
		O = 26
	}

	/// <summary>Build values of the stand-in device; the phone may set them before the app starts.</summary>
	public class Build : Java.Lang.Object
	{
		public static string Manufacturer { get; set; } = "StandIn";
		public static string Brand { get; set; } = "standin";
		public static string Model { get; set; } = "Phone 1";
		public static string Fingerprint { get; set; } = "standin/phone1/phone1:7.0/NRD90M/1:user/release-keys";

		public class VERSION : Java.Lang.Object
		{
			public static BuildVersionCodes SdkInt { get; set; } = BuildVersionCodes.N;
			public static string Release { get; set; } = "7.0";
		}
	}

	/// <summary>Storage folders; the app reaches none of them.</summary>
	public class Environment : Java.Lang.Object
	{
	}

	/// <summary>The UI thread's looper, the only one of the stand-in.</summary>
	public sealed class Looper : Java.Lang.Object
	{
		public static Looper MainLooper { get; } = new Looper();
	}

	public class Handler : Java.Lang.Object
	{
		private readonly Looper _looper;

		public Handler(Looper looper)
		{
			_looper = looper;
		}

		/// <summary>Queues the action on the looper's thread.</summary>
		public bool Post(Action action)
		{
			AndroidPlatform.Post(action);
			return _looper != null;
		}
	}
}

namespace Android.Util
{
	public sealed class Log
	{
		public static int Error(string tag, string msg)
		{
			AndroidPlatform.Log("E/" + tag + ": " + msg);
			return msg.Length;
		}
	}

	public enum ComplexUnitType
	{
		Px = 0,
		Dip = 1,
		Sp = 2,
		Pt = 3,
		In = 4,
		Mm = 5
	}

	/// <summary>The attributes of a layout element, handed to view constructors.</summary>
	public interface IAttributeSet
	{
		string GetAttributeValue(string namespaceUri, string attribute);
	}
}

namespace Android.Graphics
{
	public struct Color
	{
		private readonly int _argb;

		public Color(int argb)
		{
			_argb = argb;
		}

		public static Color Transparent
		{
			get { return new Color(0); }
		}

		public int ToArgb()
		{
			return _argb;
		}
	}

	public class Typeface : Java.Lang.Object
	{
		private Typeface(string name)
		{
			Name = name;
		}

		public static Typeface Default { get; } = new Typeface("sans-serif");

		internal string Name { get; }

		/// <summary>A font of the app's Assets folder; a missing one throws as on Android.</summary>
		public static Typeface CreateFromAsset(Android.Content.Res.AssetManager mgr, string path)
		{
			if (!File.Exists(Path.Combine(Path.GetDirectoryName(AndroidPlatform.AppAssembly.Location), "Assets", path)))
			{
				throw new Java.Lang.Throwable("java.lang.RuntimeException: Font asset not found " + path);
			}
			return new Typeface(path);
		}
	}

	public enum TypefaceStyle
	{
		Normal = 0,
		Bold = 1
	}

	public sealed class Bitmap : Java.Lang.Object
	{
		internal Bitmap(int width, int height)
		{
			Width = width;
			Height = height;
		}

		public int Width { get; }

		public int Height { get; }
	}
}

namespace Android.Graphics.Drawables
{
	public abstract class Drawable : Java.Lang.Object
	{
	}

	public class ColorDrawable : Drawable
	{
		public ColorDrawable(Color color)
		{
			Color = color;
		}

		public Color Color { get; }
	}

	public class BitmapDrawable : Drawable
	{
		internal BitmapDrawable(Bitmap bitmap)
		{
			Bitmap = bitmap;
		}

		public Bitmap Bitmap { get; }
	}
}
