/*
 * Starts the app at process launch: the backend is set up first with platform configuration and
 * frontend objects, then analytics and the Facebook SDK are started, each in its own try block so
 * a failure is only logged and does not stop startup or the other step.
 */
using System;
using Android.App;
using Android.OS;
using BackendLibrary.LogFolder;

namespace Frontend
{
    [Application(Name = "frontend.LpApplication", Debuggable = false, Icon = "@drawable/ic_")]
    public class LpApplication : Android.App.Application {
        
		/// <summary>
		/// Xamarin.Android uses this constructor to wrap an existing Java-side instance.
		/// </summary>
		protected LpApplication (IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base (javaReference, transfer) {
		}

	    public override void OnCreate ()
	    {
		    base.OnCreate ();

		    // This call is outside any try block, so an exception here escapes OnCreate.
		    BackendLibrary.LpBackend.Initialize(new LpPlatformConfiguration(), new LpFrontend());
	    
            // Инициализация статистики Xamarin.Insight
            try
            {
                Xamarin.Insights.Initialize("YOUR_INSIGHTS_API_KEY", Android.App.Application.Context);
            }
            catch (Exception e)
            {
                LpLogger.LOG_E("Cannot init Insights", e, null);
            }

            // Инициализация Facebook SDK
            try
            {
                // Devices below Gingerbread (API level 9) skip Facebook setup, with nothing
                // logged.
                if (Android.OS.Build.VERSION.SdkInt >= BuildVersionCodes.Gingerbread)
                {
                    Xamarin.Facebook.FacebookSdk.SdkInitialize(this.ApplicationContext);
                }
            } catch(Exception e) {
                LpLogger.LOG_E("Cannot init facebook sdk", e, null);
            }
	    }
        
    }
}
