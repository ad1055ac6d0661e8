/*
 * Loading screen that reads the launch flags on its intent each time it starts and drives the
 * backend's application lifecycle from them. A start flag closes any engine still running, cancels
 * unwatched notifications, clears the remembered active screen and starts the application. A
 * restart flag does the same clearing without starting. An exit flag, or no flag while the
 * minimize dialog is hidden, closes the application and finishes the screen. Each flag is removed
 * once handled, so a later OnStart on the same intent falls through to the later branches.
 */
using System;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Support.V7.App;
using Android.Util;
using Android.Views;
using Android.Widget;
using BackendLibrary;
using BackendLibrary.Backend.Exceptions;
using BackendLibrary.LogFolder;
using BackendLibrary.Utils.i18n;
using Frontend;
using Frontend.Helpers;

namespace Frontend.Activities
{
    [Activity(Theme = "@style/SyveTorTheme.Launcher", ScreenOrientation = ScreenOrientation.Portrait)]
    public class StartActivity : BaseActivity
    {
        private ProgressBar _progressBar;

        protected override void OnCreate(Bundle sis)
        {
            base.OnCreate(sis);

            // Publishes this screen as the shared LpFrontend.Context, which other code reads to
            // reach the current activity, such as the points dialog and the platform
            // configuration.
            LpFrontend.Context = this;

            SetContentView(Resource.Layout.loadingActivity);
            Window.AddFlags(WindowManagerFlags.KeepScreenOn);
            SupportActionBar.Hide();

            // The bar found here is the one OnProgressBarUpdated writes to, so that hook needs
            // OnCreate to have run.
            _progressBar = (ProgressBar) FindViewById(Resource.Id.progressBar);
        }

        protected override void OnStart()
        {
            LpFrontend.LogTasksAndBackStackStatistics(this, "OnStart()");

            Log.Error("[IPL]", "StartActivity - OnStart()");

            base.OnStart();

            try
            {
                // The branches are tested in order and the first matching flag wins; only the
                // start branch calls OnApplicationStarted.
                if (Intent.GetBooleanExtra(LpFrontend.FLAG_START_APPLICATION, false))
                {
                    if (LpBackend.IsEngineRunning())
                    {
                        Log.Error("[IPL]", "Ololo Engine still running!");
                        // An engine left over from an earlier run is closed before the fresh
                        // start.
                        LpBackend.Instance.OnApplicationClosed();
                    }

                    Log.Error("[IPL]", "FlagStartApplication ");
                    // Removing the extra keeps a later OnStart on this same intent from starting
                    // the application a second time.
                    Intent.RemoveExtra(LpFrontend.FLAG_START_APPLICATION);
                    CancellUnwatchedNotifications();
                    // A new launch: the main screen of an earlier run must not make OnResume close this screen.
                    LpFrontend.ActiveActivity = null;

                    LpBackend.Instance.OnApplicationStarted();
                }
                else if (Intent.GetBooleanExtra(LpFrontend.FLAG_EXIT_APPLICATION, false))
                {
                    Log.Error("[IPL]", "FlagExitApplication ");
                    Intent.RemoveExtra(LpFrontend.FLAG_EXIT_APPLICATION);

                    LpBackend.Instance.OnApplicationClosed();
                    Finish();
                }
                else if (Intent.GetBooleanExtra(LpFrontend.FLAG_RESTART_APPLICATION, false))
                {
                    Log.Error("[IPL]", "FlagRestartApplication ");
                    Intent.RemoveExtra(LpFrontend.FLAG_RESTART_APPLICATION);
                    CancellUnwatchedNotifications();
                    LpFrontend.ActiveActivity = null;
                }
                else if (PreventQuitingOnMinimazeDailogIsShowingNow)
                {
                    Log.Error("[IPL]", "PreventQuitingOnMinimazeDailogIsShowingNow ");
                    return;
                }
                else
                {
                    // No flag means the screen was reached some other way, so the application is
                    // closed and the screen finishes.
                    LpBackend.Instance.OnApplicationClosed();
                    Finish();
                }
            }
            catch (Exception ex)
            {
                // Any failure in the branches goes to the backend's unhandled-exception handler
                // with a null sender.
                LpUnhandledExceptionHandler.StartLpUnhandledExceptionHandler(null, ex.Source, ex.ToString());
            }
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            // Returning false shows no options menu on this screen.
            return false;
        }

        /// <summary>
        /// Left empty so this screen sets up no navigation.
        /// </summary>
        protected override void InitNavigation()
        {
        }

        protected override void OnResume()
        {
            string mainActivityName = typeof (MainScreenActivity).Name;
            string mainActivityNamespace = typeof (MainScreenActivity).Namespace;
            // Builds the lower-cased namespace plus the class name, e.g.
            // frontend.activities.MainScreenActivity, which must match how ActiveActivity is
            // recorded for the test to succeed.
            if ((mainActivityNamespace.ToLower() + "." + mainActivityName).Equals(LpFrontend.ActiveActivity))
            {
                // Once the main screen is the active one, this goes through OnBackPressed, which
                // closes the application and this screen unless the minimize dialog is open.
                OnBackPressed();
            }

            base.OnResume();
        }


        protected override void OnProgressBarUpdated(int progressValue)
        {
            _progressBar.Progress = progressValue;
        }


        public override void OnBackPressed()
        {
            // While the minimize dialog is showing, back is ignored; otherwise the backend is told
            // the application closed before the screen finishes.
            if (!PreventQuitingOnMinimazeDailogIsShowingNow)
            {
                LpBackend.Instance.OnApplicationClosed();
                base.OnBackPressed();
            }
        }

        protected override void OnUserLeaveHint()
        {
            // Leaving the screen, for example with Home, is handled exactly like back.
            OnBackPressed();
        }

        protected override void OnNewIntent(Android.Content.Intent intent)
        {
            // The new intent is not stored, so OnStart keeps reading the intent the screen was
            // created with.
            base.OnNewIntent(intent);
        }
    }
}
