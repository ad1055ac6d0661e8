// Stands in for the Java bridge of Mono.Android (Java.Lang, Android.Runtime), the platform ids of
// Android.Resource and the Xamarin.Facebook binding: managed objects only, no Java VM behind them.
using System;
using System.Collections.Generic;
using System.Threading;
using Android.App;

namespace Java.Lang
{
	/// <summary>Base of the platform classes; the handle is a process-unique number.</summary>
	public class Object : Android.Runtime.IJavaObject, IDisposable
	{
		private static long _nextHandle;

		public IntPtr Handle { get; private set; } = new IntPtr(Interlocked.Increment(ref _nextHandle));

		public Class Class
		{
			get { return new Class(GetType().Namespace.ToLowerInvariant() + "." + GetType().Name); }
		}

		public void Dispose()
		{
			Handle = IntPtr.Zero;
		}
	}

	/// <summary>The Java class of an object, named as Xamarin names generated peers.</summary>
	public sealed class Class : Object
	{
		internal Class(string name)
		{
			Name = name;
		}

		public string Name { get; }
	}

	/// <summary>A Java-side exception (JNI failures of the stand-in).</summary>
	public class Throwable : System.Exception
	{
		public Throwable(string message) : base(message)
		{
		}
	}

	public class Thread : Object
	{
		/// <summary>Sleeps the calling thread; the device counts it as work in progress.</summary>
		public static void Sleep(long millis)
		{
			AndroidPlatform.Busy(() => System.Threading.Thread.Sleep((int)millis));
		}
	}

	public sealed class JavaSystem : Object
	{
		private static readonly Dictionary<string, string> _properties = new Dictionary<string, string>();

		public static string GetProperty(string key)
		{
			lock (_properties)
			{
				return _properties.TryGetValue(key, out string value) ? value : null;
			}
		}

		public static string SetProperty(string key, string value)
		{
			lock (_properties)
			{
				string old = GetProperty(key);
				_properties[key] = value;
				return old;
			}
		}
	}
}

namespace Android.Runtime
{
	public interface IJavaObject : IDisposable
	{
		IntPtr Handle { get; }
	}

	public enum JniHandleOwnership
	{
		DoNotTransfer = 0,
		TransferLocalRef = 1,
		TransferGlobalRef = 2
	}

	public struct JValue
	{
		internal readonly long Value;

		public JValue(int value)
		{
			Value = value;
		}
	}

	/// <summary>
	/// JNI of a phone whose classes expose no methods to JNI lookups: classes of this stand-in are
	/// found, every method lookup fails as Java's NoSuchMethodError.
	/// </summary>
	public static class JNIEnv
	{
		public static IntPtr FindClass(string classname)
		{
			Type type = typeof(JNIEnv).Assembly.GetType(classname.Replace('/', '.'), false, true);
			if (type == null)
			{
				throw new Java.Lang.Throwable("java.lang.NoClassDefFoundError: " + classname);
			}
			return new IntPtr(type.MetadataToken);
		}

		/// <summary>Releases a class reference of FindClass; a handle that names no class fails as it would in JNI.</summary>
		public static void DeleteGlobalRef(IntPtr jobject)
		{
			if (jobject != IntPtr.Zero)
			{
				typeof(JNIEnv).Module.ResolveType(jobject.ToInt32());
			}
		}

		public static IntPtr GetMethodID(IntPtr kls, string name, string signature)
		{
			throw new Java.Lang.Throwable("java.lang.NoSuchMethodError: no method " + name + signature);
		}

		public static IntPtr CallObjectMethod(IntPtr jobject, IntPtr jmethod, params JValue[] parms)
		{
			throw new ArgumentException("JNI: invalid method id " + jmethod);
		}

		public static string GetString(IntPtr value, JniHandleOwnership transfer)
		{
			if (value != IntPtr.Zero)
			{
				throw new ArgumentException("JNI: handle " + value + " is not a java.lang.String");
			}
			return null;
		}
	}

	[AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
	public sealed class GeneratedEnumAttribute : Attribute
	{
	}

	/// <summary>Raises <see cref="UnhandledExceptionRaiser"/> for an exception thrown on the UI thread.</summary>
	public static class AndroidEnvironment
	{
		public static event EventHandler<RaiseThrowableEventArgs> UnhandledExceptionRaiser;

		internal static void Raise(object sender, Exception exception)
		{
			UnhandledExceptionRaiser?.Invoke(sender, new RaiseThrowableEventArgs(exception));
		}

		internal static void Clear()
		{
			UnhandledExceptionRaiser = null;
		}
	}

	public class RaiseThrowableEventArgs : EventArgs
	{
		public RaiseThrowableEventArgs(Exception exception)
		{
			Exception = exception;
		}

		public Exception Exception { get; }
	}
}

namespace Android
{
	/// <summary>Platform resource ids (android.R).</summary>
	public sealed class Resource
	{
		public static class Style
		{
			public const int ThemeBlackNoTitleBar = 16973831;
		}

		public static class Id
		{
			public const int Home = 16908332;
		}
	}
}

namespace Xamarin.Facebook
{
	public sealed class FacebookSdk
	{
		internal static Android.Content.Context ApplicationContext { get; private set; }

		public static void SdkInitialize(Android.Content.Context context)
		{
			ApplicationContext = context.ApplicationContext;
		}
	}
}
