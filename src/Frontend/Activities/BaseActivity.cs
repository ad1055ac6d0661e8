using Android.Support.V7.App;
using Android.Views;
using Android.Widget;
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Backend.ModelFolder;
using Frontend.Customviews;
using Frontend.Helpers;

namespace Frontend.Activities
{
    /// <summary>
    /// Base of the app's screens: registers the resumed activity with LpFrontend, finds the
    /// navigation buttons and shows the loading progress and indicator.
    /// </summary>
    public class BaseActivity : AppCompatActivity
    {
        /// <summary>
        /// Whether the action bar title shows the user's points.
        /// </summary>
        protected bool _showPointsAction = true;

        protected NavigationButtonsView NavigationButtons { get; set; }

        /// <summary>
        /// True while a dialog is open or the app itself is opening another screen, when leaving
        /// this one must not close the app.
        /// </summary>
        protected bool PreventQuitingOnMinimazeDailogIsShowingNow
        {
            get { return MessageDialog.IsAnyShowing || LpFrontend.IsOpeningOwnScreen; }
        }

        public override void SetContentView(int layoutResID)
        {
            base.SetContentView(layoutResID);
            InitNavigation();
            HideLoadingIndicator();
        }

        protected override void OnResume()
        {
            base.OnResume();
            LpFrontend.Context = this;
            LpFrontend.ActiveActivity = GetType().Namespace.ToLower() + "." + GetType().Name;
            LpFrontend.IsOpeningOwnScreen = false;
            MessageDialog.MoveOpenDialogsTo(this);
            Fragments.SuperPointsDialogFragment.MoveOpenDialogTo(this);
            if (_showPointsAction && SupportActionBar != null && Engine.Instance?.Model != null)
            {
                lock (Model.Lock)
                {
                    SupportActionBar.Title = Engine.Instance.Model.GetPointsAmount().ToString();
                }
            }
        }

        /// <summary>
        /// Closes the dialogs that an earlier run of the engine left unanswered.
        /// </summary>
        protected void CancellUnwatchedNotifications()
        {
            MessageDialog.DismissAll();
            Fragments.SuperPointsDialogFragment.MoveOpenDialogTo(null);
        }

        /// <summary>
        /// Finds the navigation buttons of the layout just set (null when it has none).
        /// </summary>
        protected virtual void InitNavigation()
        {
            NavigationButtons = FindViewById(Resource.Id.navigationButtonsView) as NavigationButtonsView;
        }

        /// <summary>
        /// Shows the loading progress (0..100) in the layout's progress bar, if it has one.
        /// </summary>
        protected virtual void OnProgressBarUpdated(int progressValue)
        {
            ProgressBar progressBar = FindViewById(Resource.Id.progressBar) as ProgressBar;
            if (progressBar != null)
            {
                progressBar.Progress = progressValue;
            }
        }

        internal void UpdateLoadingProgress(int progressValue)
        {
            OnProgressBarUpdated(progressValue);
        }

        public void ShowLoadingIndicator()
        {
            SetLoadingIndicatorVisibility(ViewStates.Visible);
        }

        public void HideLoadingIndicator()
        {
            SetLoadingIndicatorVisibility(ViewStates.Gone);
        }

        private void SetLoadingIndicatorVisibility(ViewStates visibility)
        {
            View indicator = FindViewById(Resource.Id.loadingIndicator);
            if (indicator != null)
            {
                indicator.Visibility = visibility;
            }
        }
    }
}
