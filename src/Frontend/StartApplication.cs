/*
 * Launcher screen that publishes itself as the shared context, shows the loading layout and, on
 * each resume, opens the loading screen with the start flag set. NoHistory keeps it off the back
 * stack once it is left. It also attaches a one-shot handler that passes the first unhandled
 * exception raised through AndroidEnvironment to the backend's exception handler.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using BackendLibrary.LogFolder;

namespace Frontend
{

    [Activity(Label = "PARTY-FOOD", MainLauncher = true, Theme = "@style/SyveTorTheme.Launcher", NoHistory = true, ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class StartApplication : Activity
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            LpFrontend.Context = this;

            SetContentView(Resource.Layout.loadingActivity);

            LpLogger.LOG_I(LpFrontend.GetTextForLoggingTasks(this, "OnCreate"));
            Log.Error("[IPL]", LpFrontend.GetTextForLoggingTasks(this, "OnCreate"));
        }

        protected override void OnResume()
        {
            base.OnResume();
            Intent intent = new Intent(this, typeof (Frontend.Activities.StartActivity));
            // With this flag, StartActivity closes any running engine and starts the application.
            intent.PutExtra(LpFrontend.FLAG_START_APPLICATION, true);

            // The handler is static, so it holds no activity, and is attached once however often a
            // launcher resumes. It removes itself after its first report.
            AndroidEnvironment.UnhandledExceptionRaiser -= AndroidEnvironmentOnUnhandledExceptionRaiser;
            AndroidEnvironment.UnhandledExceptionRaiser += AndroidEnvironmentOnUnhandledExceptionRaiser;

            StartActivity(intent);
        }

        private static void AndroidEnvironmentOnUnhandledExceptionRaiser(object sender, RaiseThrowableEventArgs raiseThrowableEventArgs)
        {
            AndroidEnvironment.UnhandledExceptionRaiser -= AndroidEnvironmentOnUnhandledExceptionRaiser;

            // Passes the exception's source and full text; the handler has already detached
            // itself, so a second exception does not reach it.
            BackendLibrary.Backend.Exceptions.LpUnhandledExceptionHandler.StartLpUnhandledExceptionHandler(sender,raiseThrowableEventArgs.Exception.Source,raiseThrowableEventArgs.Exception.ToString());
        }

        protected override void OnNewIntent(Intent intent)
        {
            // Only logs; the launch itself happens in OnResume.
            base.OnNewIntent(intent);
            LpLogger.LOG_I(LpFrontend.GetTextForLoggingTasks(this, "OnNewIntent"));
            Log.Error("[IPL]", LpFrontend.GetTextForLoggingTasks(this, "OnNewIntent"));
        }
    }
}
