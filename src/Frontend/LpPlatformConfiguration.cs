/*
 * Answers the backend's questions about the device and build: identifiers, network and proxy
 * state, root and emulator checks, fixed build and server values, and pixel sizes for images
 * derived from the screen width and a layout margin. Most members read LpFrontend.Context at call
 * time, so they depend on a current screen having been published; the screen-size methods cast it
 * to Activity. The emulator check uses the class as its own accelerometer listener:
 * CheckAndroidEmulator registers it, waits, and then compares the two readings that
 * OnSensorChanged stored under a shared lock. Several properties have empty setters, so assigning
 * them changes nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Hardware;
using Android.Net;
using Android.Net.Wifi;
using Android.OS;
using Android.Provider;
using Android.Runtime;
using Android.Telephony;
using Android.Views;
using BackendLibrary.PlatformConfiguration;
using BackendLibrary.UtilsFolder;
using Frontend.Helpers;
using Java.Lang;
using Exception = System.Exception;
using String = System.String;


namespace Frontend
{
    public class LpPlatformConfiguration : Java.Lang.Object, IPlatformConfiguration, ISensorEventListener
    {
        private int _PartnerId = 2021;
        private int _Build = 8181;
        private String _PublicVersion = "10.81";
        private static String _AppName = "PARTY-FOOD";

        private bool _IsDebug;
        /// <summary>
        /// Sums of the three accelerometer axes from a first and a later reading; 0 means no
        /// reading has been stored yet.
        /// </summary>
        private float _startAccelValue = 0;
        private float _endAccelValue = 0;
        private SensorManager _sensorManager;
        /// <summary>
        /// Static lock taken by OnSensorChanged while it writes the readings.
        /// </summary>
        private static readonly object _syncLock = new object();

        /// <summary>
        /// Falls back in steps: "0" with no context, otherwise the telephony device id, then the
        /// Wi-Fi MAC address, then "0"; an exception keeps whatever id had been reached.
        /// </summary>
        public string DeviceId
        {
            get
            {
                Context ctx = LpFrontend.Context;
                if (ctx == null)
                {
                    return "0";
                }

                String id = "0";
                try
                {
                    id = ((TelephonyManager)ctx.GetSystemService(Context.TelephonyService)).DeviceId;
                    if (string.IsNullOrEmpty(id))
                    {
                        String macAddress = ((WifiManager)ctx.GetSystemService(Context.WifiService)).ConnectionInfo.MacAddress;
                        id = macAddress ?? "0";
                    }

                    String operatorName = ((TelephonyManager)ctx.GetSystemService(Context.TelephonyService)).NetworkOperatorName;
                    // An operator named "android" is only logged as a possible emulator; the id is
                    // still returned.
                    if (operatorName.ToLower().Equals("android"))
                    {
                        BackendLibrary.LogFolder.LpLogger.LOG_W("Maybe it is emulator");
                    }
                }
                catch (Exception exception)
                {
                    BackendLibrary.LogFolder.LpLogger.LOG_W("Is emulator", exception);
                }

                return id;
            }
        }

        /// <summary>
        /// Returns true only when sensors exist, Wi-Fi is off or has saved networks, and two
        /// differing non-zero accelerometer sums have been stored by the end of the wait; the first
        /// failed test returns false at once.
        /// </summary>
        public bool CheckAndroidEmulator()
        {
            SensorManager sensorManager = (SensorManager)Android.App.Application.Context.GetSystemService(Context.SensorService);
            if (sensorManager.GetSensorList(SensorType.All).Count <= 0)
            {
                BackendLibrary.LogFolder.LpLogger.LOG_W("No sensors were found. Maybe it is emulator");
                return false;
            }

            WifiManager wifiManager = (WifiManager)Android.App.Application.Context.GetSystemService(Context.WifiService);
            // Enabled Wi-Fi with no saved networks counts as an emulator sign; disabled Wi-Fi
            // skips this test.
            if (wifiManager.WifiState == WifiState.Enabled && wifiManager.ConfiguredNetworks.Count <= 0)
            {

                BackendLibrary.LogFolder.LpLogger.LOG_W("No wifi networks were found. Maybe it is emulator");
                return false;
            }

            _sensorManager = (SensorManager)Android.App.Application.Context.GetSystemService(Context.SensorService);
            // With this class as the listener, readings arrive in OnSensorChanged, which
            // unregisters after storing the second one.
            _sensorManager.RegisterListener(this, _sensorManager.GetDefaultSensor(SensorType.Accelerometer),
                SensorDelay.Ui);

            // Waits 5000 ms on the calling thread, then judges whatever readings were stored by
            // then.
            Thread.Sleep(5000);
            // E.g. sums of 9.8 and 9.8 count as a device that did not move, as does a missing
            // second reading.
            if (_startAccelValue == 0 || _endAccelValue == 0 || _startAccelValue == _endAccelValue)
            {
                BackendLibrary.LogFolder.LpLogger.LOG_W("Accelerometers don't work. Maybe it is emulator");
                return false;
            }

            return true;
        }

        public bool IsAndroidDeviceRooted
        {
            get { return RootHelper.IsDeviceRooted(); }
        }


        public string AndroidMacAddress
        {
            get
            {
                Context context = LpFrontend.Context;
                // Only a null MAC becomes an empty string; AndroidSimId below handles a null
                // serial the same way.
                return ((WifiManager)context.GetSystemService(Context.WifiService)).ConnectionInfo.MacAddress ?? "";
            }
        }


        public string AndroidSimId
        {
            get
            {
                Context context = LpFrontend.Context;
                return ((TelephonyManager)context.GetSystemService(Context.TelephonyService)).SimSerialNumber ?? "";
            }
        }

        public string DeviceIdAndroid
        {
            get
            {
                Context context = LpFrontend.Context;
                return Settings.Secure.GetString(context.ContentResolver, Settings.Secure.AndroidId);
            }
        }

        /// <summary>
        /// These iPhone values are plain stored properties that this class never reads or fills.
        /// </summary>
        public string DeviceIdIphone6 { get; set; }
        public string DeviceIdIphoneForVendor { get; set; }
        public string DeviceIdIphoneAdvertising { get; set; }
        public bool IphoneAdTrackingEnabled { get; set; }


        /// <summary>
        /// Calls getDeviceIdGemini on TelephonyManager through JNI with 0 and then 1 and keeps the
        /// non-empty results, so the list holds zero, one or two entries; an exception is
        /// swallowed, keeping whatever was read before it.
        /// </summary>
        public List<string> ImeiList
        {
            get
            {
                List<string> imeiList = new List<string>();
                Context context = LpFrontend.Context;
                if (context == null)
                {
                    // No context yields an empty list rather than null.
                    return imeiList;
                }
                var tm = (TelephonyManager)context.GetSystemService(Context.TelephonyService);
                var imei1 = "";
                var imei2 = "";
                var classHandle = IntPtr.Zero;

                try
                {
                    classHandle = JNIEnv.FindClass("android/telephony/TelephonyManager");
                    var mGeminiMethodId = JNIEnv.GetMethodID(classHandle, "getDeviceIdGemini", "(I)Ljava/lang/String;");
                    var rawData = JNIEnv.CallObjectMethod(tm.Handle, mGeminiMethodId, new JValue(0));
                    // TransferLocalRef gives the returned local reference to GetString, which
                    // releases it after copying the string.
                    imei1 = JNIEnv.GetString(rawData, JniHandleOwnership.TransferLocalRef);

                    var mGeminiMethodId2 = JNIEnv.GetMethodID(classHandle, "getDeviceIdGemini", "(I)Ljava/lang/String;");
                    var rawData2 = JNIEnv.CallObjectMethod(tm.Handle, mGeminiMethodId2, new JValue(1));
                    imei2 = JNIEnv.GetString(rawData2, JniHandleOwnership.TransferLocalRef);
                }
                catch (Exception)
                {
                }
                finally
                {
                    // FindClass hands out a global reference, which is released here.
                    JNIEnv.DeleteGlobalRef(classHandle);
                }

                if (!string.IsNullOrEmpty(imei1))
                {
                    imeiList.Add(imei1);
                }
                if (!string.IsNullOrEmpty(imei2))
                {
                    imeiList.Add(imei2);
                }

                return imeiList;
            }
            // The setter discards the value; the list is rebuilt on every read.
            set { }
        }

        /// <summary>
        /// Below Ice Cream Sandwich, a proxy means android.net.Proxy has a host and a positive
        /// port; from that version on, both the http.proxyHost and http.proxyPort system properties
        /// must be non-blank. Any exception reports no proxy.
        /// </summary>
        public bool IsConnectedViaProxy()
        {
            try
            {
                if (Build.VERSION.SdkInt < BuildVersionCodes.IceCreamSandwich)
                {
                    if (!string.IsNullOrWhiteSpace(Proxy.GetHost(Android.App.Application.Context)) &&
                        Proxy.GetPort(Android.App.Application.Context) > 0)
                    {
                        return true;
                    }
                }
                else
                {
                    if (!string.IsNullOrWhiteSpace(JavaSystem.GetProperty("http.proxyHost")) &&
                        !string.IsNullOrWhiteSpace(JavaSystem.GetProperty("http.proxyPort")))
                    {
                        return true;
                    }
                }
            }
            catch (Exception)
            {
                // ignored
            }

            return false;
        }


        public String AndroidFingerprint
        {
            get { return Build.Fingerprint; }
        }

        public String AndroidManufacturer
        {
            get { return Build.Manufacturer; }
        }

        public String AndroidOperator
        {
            get
            {
                Context context = LpFrontend.Context;
                if (context == null)
                {
                    return "0";
                }
                return ((TelephonyManager)context.GetSystemService(Context.TelephonyService)).NetworkOperatorName;
            }
        }


        public static String ApplicationName
        {
            get { return _AppName; }
        }

        public String OSName
        {
            // Brand, model and release joined with single spaces.
            get { return Build.Brand + " " + Build.Model + " " + Build.VERSION.Release; }
        }

        public String OSVersion
        {
            get { return Build.VERSION.Release; }
        }


        public int PlatformNumber
        {
            get { return 1; }
        }

        public String ApplicationVersion
        {
            // Public version and build number separated by a space, e.g. "10.81 8181".
            get { return _PublicVersion + " " + _Build; }
        }

        public int BuildVersion
        {
            get { return _Build; }
        }

        public int PartnerId
        {
            get { return _PartnerId; }
            set { }
        }

        public bool IsDebugConfiguration
        {
            get { return _IsDebug; }
        }

        public String ProtocolVersion
        {
            get { return "9"; }
        }


        public String ServerUrl
        {
            get { return BackendLibrary.Backend.ModelFolder.Server.RELEASE_SERVER.UrlGet; }
            set { }
        }

        public int DefaultLanguageId
        {
            get { return 1; }
            set { }
        }


        /// <summary>
        /// Checks the active network of any kind, so a connected Wi-Fi network also makes this
        /// true.
        /// </summary>
        public bool IsCellularDataEnabled()
        {
            ConnectivityManager cm = (ConnectivityManager)LpFrontend.Context.GetSystemService(Context.ConnectivityService);
            return cm.ActiveNetworkInfo != null && cm.ActiveNetworkInfo.IsConnected;
        }

        public bool IsWiFiEnabled()
        {
            WifiManager manager = (WifiManager)LpFrontend.Context.GetSystemService(Context.WifiService);
            // Tells whether the Wi-Fi radio is on, not whether it is connected; IsConnectedViaWiFi
            // checks the connection.
            return manager.IsWifiEnabled;
        }


        public bool IsConnectedViaWiFi()
        {
            ConnectivityManager cm =
                (ConnectivityManager)LpFrontend.Context.GetSystemService(Context.ConnectivityService);
            NetworkInfo wifi = cm.GetNetworkInfo(ConnectivityType.Wifi);
            // GetNetworkInfo can return null on devices without Wi-Fi.
            return wifi != null && wifi.IsConnected;
        }


        public void SetNetworkChangesHandler()
        {
        }


        public int GetScreenWidthPx()
        {
            // Throws if the shared context is not an Activity; returns the full display width in
            // pixels, as the height method below does for height.
            return ((Activity)LpFrontend.Context).WindowManager.DefaultDisplay.Width;
        }

        public int GetScreenHeightPx()
        {
            return ((Activity)LpFrontend.Context).WindowManager.DefaultDisplay.Height;
        }

        public int GetScreenDepthPx()
        {
            return 8 * 4;
        }


        /// <summary>
        /// Screen width less a margin on each side, at a 3:2 width to height ratio; e.g. 1080 px
        /// and a 32 px margin give width 1016 and height 677 after integer division. ImageSize
        /// takes height first in every call here.
        /// </summary>
        public ImageSize GetPreviewIconSize()
        {
            int ImageWidth = GetScreenWidthPx() - (2 * LpFrontend.Context.Resources.GetDimensionPixelSize(Resource.Dimension.activity_horizontal_margin));
            int ImageHeight = (ImageWidth * 2) / 3;
            return new ImageSize(ImageHeight, ImageWidth);
        }


        public ImageSize GetSpecialCardImageSize()
        {
            // Half the usable width, half of that for height, and the width passed on as height
            // times two, so an odd width loses a pixel: 507 gives height 253 and width 506.
            int ImageWidth = (GetScreenWidthPx() - (2 * LpFrontend.Context.Resources.GetDimensionPixelSize(Resource.Dimension.activity_horizontal_margin))) / 2;
            int ImageHeight = ImageWidth / 2;
            return new ImageSize(ImageHeight, ImageHeight * 2);
        }

        public ImageSize GetStartPresentPreviewIconSize()
        {
            return GetPreviewIconSize();
        }

        public ImageSize GetLoyalyCardPreviewIconSize()
        {
            return GetPreviewIconSize();
        }

        public ImageSize GetCardImageSize()
        {
            return new ImageSize(GetScreenHeightPx(), GetScreenWidthPx());
        }

        public ImageSize GetParentSectionHeaderImageSize()
        {
            return new ImageSize(1, 1);
        }

        public ImageSize GetChildSectionHeaderImageSize()
        {
            // Two columns with three margins, both sides and the gap between; height is 87/300 of
            // the width, e.g. 1080 px and a 32 px margin give width 492 and height 142.
            int Width = (GetScreenWidthPx() - 3 * LpFrontend.Context.Resources.GetDimensionPixelSize(Resource.Dimension.activity_horizontal_margin)) / 2;
            int Height = 87 * Width / 300;
            return new ImageSize(Height, Width);
        }

        public ImageSize GetChildSectionArrowImageSize()
        {
            return new ImageSize(1, 1);
        }

        /// <summary>
        /// Same column width as the child section headers; the height is the menu item image
        /// dimension less the subheader text size, both in pixels.
        /// </summary>
        public ImageSize GetMenuCategoryImageSize()
        {
            int margin = LpFrontend.Context.Resources.GetDimensionPixelSize(Resource.Dimension.activity_horizontal_margin);
            int width = (GetScreenWidthPx() - 3*margin)/2; 
            int height = LpFrontend.Context.Resources.GetDimensionPixelSize(Resource.Dimension.menuItemImageHieght) - LpFrontend.Context.Resources.GetDimensionPixelSize(Resource.Dimension.page_subheader_text_size); 
            return new ImageSize(height, width);
        }
           
        /// <summary>
        /// Yields the same size as GetMenuCategoryImageSize, computed inline.
        /// </summary>
        public ImageSize GetMenuItemPreviewImage()
        {
            return new ImageSize(
                LpFrontend.Context.Resources.GetDimensionPixelSize(Resource.Dimension.menuItemImageHieght) -
                LpFrontend.Context.Resources.GetDimensionPixelSize (Resource.Dimension.page_subheader_text_size),
                (GetScreenWidthPx() - 3*LpFrontend.Context.Resources.GetDimensionPixelSize(Resource.Dimension.activity_horizontal_margin))/2);
        }


        public ImageSize GetMenuItemBigImageSize()
        {
            int width = GetScreenWidthPx();
            // 3:2 with float math, then truncated, e.g. 1080 gives 720.
            int height = (int)(width * 2f / 3f);
            return new ImageSize(height, width);
        }


        public bool IsAndroidInstalledOnSdCard
        {
            get
            {
                ApplicationInfo appInfo = LpFrontend.Context.ApplicationInfo;
                // check if it's installed on the external storage
                return appInfo.SourceDir.StartsWith("/mnt/") || appInfo.SourceDir.StartsWith("/sdcard/");
            }
        }

        public void OnAccuracyChanged(Sensor sensor, [GeneratedEnum] SensorStatus accuracy)
        {
        }

        /// <summary>
        /// The first event fills the start sum and the next fills the end sum and unregisters; a
        /// first sum of exactly 0 counts as no reading, so the next event is stored as the start
        /// again.
        /// </summary>
        public void OnSensorChanged(SensorEvent e)
        {
            lock (_syncLock)
            {
                if (_startAccelValue == 0)
                {
                    _startAccelValue = e.Values[0]+e.Values[1]+e.Values[2];
                }
                else
                {
                    _endAccelValue = e.Values[0] + e.Values[1] + e.Values[2];
                    _sensorManager.UnregisterListener(this);
                }
            }
        }
    }
}
