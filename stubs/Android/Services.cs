// Stands in for the system services of Mono.Android (Android.Hardware, Android.Net,
// Android.Net.Wifi, Android.Telephony, Android.Provider): the stand-in device's accelerometer,
// network state, Wi-Fi, SIM and settings, as AndroidPlatform holds them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Android.App;

namespace Android.Hardware
{
	public enum SensorType
	{
		All = -1,
		Accelerometer = 1
	}

	public enum SensorDelay
	{
		Fastest = 0,
		Game = 1,
		Ui = 2,
		Normal = 3
	}

	public enum SensorStatus
	{
		Unreliable = 0,
		AccuracyHigh = 3
	}

	public interface ISensorEventListener : Android.Runtime.IJavaObject
	{
		void OnAccuracyChanged(Sensor sensor, SensorStatus accuracy);

		void OnSensorChanged(SensorEvent e);
	}

	public sealed class Sensor : Java.Lang.Object
	{
		internal Sensor(SensorType type)
		{
			Type = type;
		}

		internal SensorType Type { get; }
	}

	public class SensorEvent : Java.Lang.Object
	{
		internal SensorEvent(float[] values)
		{
			Values = values;
		}

		public IList<float> Values { get; }
	}

	/// <summary>One accelerometer; a registered listener gets shaky gravity readings on the UI thread.</summary>
	public class SensorManager : Java.Lang.Object
	{
		private static readonly int[] _periods = { 5, 20, 60, 200 };
		private readonly Sensor _accelerometer = new Sensor(SensorType.Accelerometer);
		private readonly Dictionary<ISensorEventListener, Timer> _timers = new Dictionary<ISensorEventListener, Timer>();
		private readonly Random _random = new Random();

		public IList<Sensor> GetSensorList(SensorType type)
		{
			return new[] { _accelerometer }.Where(sensor => type == SensorType.All || sensor.Type == type).ToList();
		}

		public Sensor GetDefaultSensor(SensorType type)
		{
			return GetSensorList(type).FirstOrDefault();
		}

		/// <summary>A listener without a Java peer (zero handle) reaches Java as null and is refused, as a null sensor is.</summary>
		public bool RegisterListener(ISensorEventListener listener, Sensor sensor, SensorDelay rateUs)
		{
			if (sensor == null || listener.Handle == IntPtr.Zero)
			{
				return false;
			}
			UnregisterListener(listener);
			lock (_timers)
			{
				// Only the four SensorDelay values work here, as fixed millisecond periods; a
				// delay in microseconds, which Android accepts, falls outside _periods and throws.
				_timers[listener] = new Timer(state => AndroidPlatform.Post(() => Deliver(listener)), null, 0, _periods[(int)rateUs]);
			}
			return true;
		}

		public void UnregisterListener(ISensorEventListener listener)
		{
			lock (_timers)
			{
				if (_timers.Remove(listener, out Timer timer))
				{
					timer.Dispose();
				}
			}
		}

		private void Deliver(ISensorEventListener listener)
		{
			float[] values;
			lock (_timers)
			{
				if (!_timers.ContainsKey(listener))
				{
					return;
				}
				values = new[] { 0.1f, 9.7f, 0.6f }.Select(value => value + (float)(_random.NextDouble() - 0.5) * 0.2f).ToArray();
			}
			listener.OnSensorChanged(new SensorEvent(values));
		}
	}
}

namespace Android.Net
{
	public enum ConnectivityType
	{
		Mobile = 0,
		Wifi = 1
	}

	public class NetworkInfo : Java.Lang.Object
	{
		internal NetworkInfo(bool connected)
		{
			IsConnected = connected;
		}

		public bool IsConnected { get; }
	}

	/// <summary>Reports AndroidPlatform.NetworkConnected and WifiConnected.</summary>
	public class ConnectivityManager : Java.Lang.Object
	{
		public NetworkInfo ActiveNetworkInfo
		{
			get { return AndroidPlatform.NetworkConnected ? new NetworkInfo(true) : null; }
		}

		public NetworkInfo GetNetworkInfo(ConnectivityType networkType)
		{
			bool wifi = AndroidPlatform.NetworkConnected && AndroidPlatform.WifiConnected;
			return new NetworkInfo(networkType == ConnectivityType.Wifi ? wifi : AndroidPlatform.NetworkConnected && !wifi);
		}
	}

	/// <summary>The proxy set in the Java system properties http.proxyHost and http.proxyPort.</summary>
	public class Proxy : Java.Lang.Object
	{
		public static string GetHost(Android.Content.Context ctx)
		{
			return Java.Lang.JavaSystem.GetProperty("http.proxyHost");
		}

		public static int GetPort(Android.Content.Context ctx)
		{
			return int.TryParse(Java.Lang.JavaSystem.GetProperty("http.proxyPort"), out int port) ? port : -1;
		}
	}

	public class Uri : Java.Lang.Object
	{
		private readonly string _text;

		private Uri(string text)
		{
			_text = text;
		}

		/// <summary>
		/// A null string gives a Uri whose ToString is null in this stub, unlike Android, whose
		/// Uri.parse throws on null.
		/// </summary>
		public static Uri Parse(string uriString)
		{
			return new Uri(uriString);
		}

		public override string ToString()
		{
			return _text;
		}
	}
}

namespace Android.Net.Wifi
{
	public enum WifiState
	{
		Disabled = 1,
		Enabled = 3
	}

	public class WifiInfo : Java.Lang.Object
	{
		public string MacAddress
		{
			get { return AndroidPlatform.MacAddress; }
		}
	}

	public class WifiConfiguration : Java.Lang.Object
	{
	}

	/// <summary>Wi-Fi of the stand-in device: one configured network while it is enabled.</summary>
	public class WifiManager : Java.Lang.Object
	{
		public WifiInfo ConnectionInfo { get; } = new WifiInfo();

		public bool IsWifiEnabled
		{
			get { return AndroidPlatform.WifiEnabled; }
		}

		public WifiState WifiState
		{
			get { return IsWifiEnabled ? WifiState.Enabled : WifiState.Disabled; }
		}

		public IList<WifiConfiguration> ConfiguredNetworks
		{
			get { return IsWifiEnabled ? new List<WifiConfiguration> { new WifiConfiguration() } : new List<WifiConfiguration>(); }
		}
	}
}

namespace Android.Telephony
{
	public class TelephonyManager : Java.Lang.Object
	{
		/// <summary>
		/// No permission is checked here, unlike Android, where reading DeviceId or SimSerialNumber
		/// without READ_PHONE_STATE throws SecurityException.
		/// </summary>
		public string DeviceId
		{
			get { return AndroidPlatform.DeviceId; }
		}

		public string NetworkOperatorName
		{
			get { return AndroidPlatform.OperatorName; }
		}

		public string SimSerialNumber
		{
			get { return AndroidPlatform.SimSerial; }
		}
	}
}

namespace Android.Provider
{
	public sealed class Settings : Java.Lang.Object
	{
		public const string ActionWirelessSettings = "android.settings.WIRELESS_SETTINGS";

		public class Secure : Java.Lang.Object
		{
			public const string AndroidId = "android_id";

			/// <summary>
			/// Only android_id has a value here, whatever the resolver; Android returns the stored
			/// value for any other secure setting, not null.
			/// </summary>
			public static string GetString(Android.Content.ContentResolver resolver, string name)
			{
				return name == AndroidId ? AndroidPlatform.AndroidId : null;
			}
		}
	}
}
