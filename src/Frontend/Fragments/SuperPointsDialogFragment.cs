/*
 * Full-screen dialog that shows the points a server message awards, with the message found by the
 * id in its arguments. Creation loads the message, tells the backend it started showing and
 * records the dialog in a static slot. A tap plays the exit animation, whose end reports the
 * message ended, confirms it and dismisses. Dismissal clears the slot and reports the end unless
 * the dialog was moved, its message never loaded, or the message is already marked shown.
 * MoveOpenDialogTo uses the slot to dismiss a dialog left on another screen and show a fresh one
 * for the same message on the current context.
 */
using System;
using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using BackendLibrary;
using BackendLibrary.Backend.Utils.Messages;
using Android.Graphics.Drawables;
using Android.Graphics;

using Environment = Android.OS.Environment;
using BackendLibrary.LogFolder;

namespace Frontend.Fragments
{
    public class SuperPointsDialogFragment : DialogFragment, IMessageWithPoints
    {
        private int _pointsValue;
        private string _pointsText;

        /// <summary>
        /// Stays null when the lookup in OnCreate fails, which both OnDismiss and the exit
        /// animation check.
        /// </summary>
        ServerMessage _message;

        /// <summary>
        /// The points dialog on screen; a screen that resumes over its activity takes it over.
        /// </summary>
        private static SuperPointsDialogFragment _open;
        /// <summary>
        /// Set by MoveOpenDialogTo so the dismissal it causes does not report the message as ended
        /// while the replacement keeps showing it.
        /// </summary>
        private bool _moved;

        /// <summary>
        /// Parameterless constructor, which Android uses to recreate a fragment; the message id
        /// travels in Arguments instead.
        /// </summary>
        public SuperPointsDialogFragment()
        {
        }

        /// <summary>
        /// Keeps the id in the argument bundle rather than a field so it survives recreation; the
        /// dialog appears only after ShowMessage.
        /// </summary>
        public static SuperPointsDialogFragment NewInstance(long messageId)
        {
            SuperPointsDialogFragment frag = new SuperPointsDialogFragment();
            Bundle args = new Bundle();
            args.PutLong(LpFrontend.MESSAGE_ID, messageId);
            frag.Arguments = args;
            return frag;
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            try
            {
                base.OnCreate(savedInstanceState);

                // When the id maps to no message or to another type, this or the next line throws
                // with _message still null, and the catch cancels the dialog.
                _message = (ServerMessage)LpBackend.Instance.GetMessageById(Arguments.GetLong(LpFrontend.MESSAGE_ID));

                _pointsValue = _message.Points;

                _pointsText = _message.Text;

                // No-title style; the window background is made transparent later in OnCreateView.
                SetStyle(DialogFragment.StyleNoTitle, Android.Resource.Style.ThemeBlackNoTitleBar);

                LpBackend.Instance.OnMessageStartShowing(_message.Id);
                // Done last, so only a dialog whose message loaded and was reported can become the
                // open one and be moved.
                _open = this;
            }
            catch (Exception exception)
            {
                LpLogger.LOG_W("Super error in OnCreate of SuperPointsDialogFragment ", exception);

                if (Dialog != null)
                {
                    Dialog.Cancel();
                }
            }
        }

        public override void OnDismiss(Android.Content.IDialogInterface dialog)
        {
            base.OnDismiss(dialog);

            // _message is null here if OnCreate failed; a message answered through the exit
            // animation has already been reported there.
            if (_open == this)
            {
                // The slot is cleared only if it still points here, so dismissing an old dialog
                // after a newer one opened leaves the newer one registered.
                _open = null;
            }
            if (!_moved && _message != null && !_message.WasShown)
            {
                LpBackend.Instance.OnMessageEndShowing(_message.Id);
            }
        }

        /// <summary>
        /// A points dialog opened on another screen (such as the loading screen) would stay behind
        /// the resumed one and block later messages, so it is shown again over the resumed one;
        /// null (a new launch) only closes it.
        /// </summary>
        internal static void MoveOpenDialogTo(FragmentActivity activity)
        {
            SuperPointsDialogFragment open = _open;
            // Nothing happens when no dialog is open or when it already belongs to the given
            // screen.
            if (open != null && open.Activity != activity)
            {
                open._moved = true;
                // The OnDismiss this leads to skips the end report because _moved is already set.
                open.Dismiss();
                // Cleared here as well, since OnDismiss may run later; the replacement sets the
                // slot again in its own OnCreate.
                _open = null;
                if (activity != null)
                {
                    // The replacement is shown through LpFrontend.Context, not the activity
                    // argument, so it lands on the given screen only when that is the current
                    // context; its OnCreate reports the message as starting again.
                    NewInstance(open._message.Id).ShowMessage();
                }
            }
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            try
            {
                View view = inflater.Inflate(Resource.Layout.super_points_dialog_fragment, null);

                TextView pointsField = view.FindViewById<TextView>(Resource.Id.pointsValue);
                // E.g. 50 points shows as "+50 ".
                pointsField.Text = "+" + _pointsValue + " ";

                TextView pointsTextField = view.FindViewById<TextView>(Resource.Id.pointsText);

                if (!string.IsNullOrEmpty(_pointsText))
                {
                    pointsTextField.Text = _pointsText;
                    pointsTextField.Visibility = ViewStates.Visible;
                }
                else
                {
                    // Invisible rather than Gone keeps the space the text would take in the
                    // layout.
                    pointsTextField.Visibility = ViewStates.Invisible;
                }

                ViewGroup panel = view.FindViewById<ViewGroup>(Resource.Id.panel);

                Animation exitAnimation = AnimationUtils.LoadAnimation(Activity, Resource.Animation.hide_message);

                // The animation end, not the tap, reports and confirms the message, so the panel
                // finishes hiding before the dialog goes away.
                exitAnimation.AnimationEnd += (sender, args) => 
                    {
                        if (_message != null)
                        {
                            LpBackend.Instance.OnMessageEndShowing(_message.Id);
                            _message.OkButtonClicked();
                        }
                        else
                        {
                            LpLogger.LOG_E("Cant find message with id " + Arguments.GetLong(LpFrontend.MESSAGE_ID));
                        }

                        Dismiss();
                    };

                // A tap anywhere on the panel starts the exit animation; the dialog closes only
                // when that animation ends.
                panel.Click += (sender, args) => panel.StartAnimation(exitAnimation);

                // A transparent window leaves only the animated panel visible.
                Dialog.Window.SetBackgroundDrawable(new ColorDrawable(Color.Transparent));

                Animation animation = AnimationUtils.LoadAnimation(Activity, Resource.Animation.show_message);
                panel.StartAnimation(animation);

                return view;
            }
            catch (Exception exception)
            {
                LpLogger.LOG_E("Super error in OnCreateView of SuperPointsDialogFragment ", exception);
                // Cancelling closes the dialog; the null return leaves it without a view.
                Dialog.Cancel();
                return null;
            }
        }

        public void ShowMessage()
        {
            // Shown on whatever screen is the shared context; if that is not a FragmentActivity
            // nothing is added, so OnCreate never runs and nothing is reported.
            var activity = LpFrontend.Context as FragmentActivity;
            if (activity != null)
            {
                var transaction = activity.SupportFragmentManager.BeginTransaction();

                transaction.SetCustomAnimations(Resource.Animation.fade_in, Resource.Animation.fade_out);

                // Tagged with the Java class name of this fragment.
                transaction.Add(this, Class.Name);
                // Allowing state loss lets the dialog be added even after the activity saved its
                // state, though the addition is then not restored with it.
                transaction.CommitAllowingStateLoss();
            }
        }
    }
}
