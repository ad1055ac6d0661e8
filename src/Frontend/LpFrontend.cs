using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Provider;
using Android.Widget;
using BackendLibrary;
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Backend.ModelFolder;
using BackendLibrary.Backend.ModelFolder.Cards;
using BackendLibrary.Backend.ModelFolder.Questions;
using BackendLibrary.Backend.TasksFolder;
using BackendLibrary.Backend.Utils.Messages;
using BackendLibrary.FrontendInterface;
using BackendLibrary.LogFolder;
using BackendLibrary.Utils.i18n;
using Frontend.Activities;
using Frontend.Fragments;
using Frontend.Helpers;

namespace Frontend
{
    /// <summary>
    /// The Android side of the backend's frontend interface. Calls may come from the engine's
    /// worker thread, so every piece of UI work is posted to the UI thread.
    /// </summary>
    public class LpFrontend : IFrontend
    {
        public const string FLAG_START_APPLICATION = "FLAG_START_APPLICATION";
        public const string FLAG_EXIT_APPLICATION = "FLAG_EXIT_APPLICATION";
        public const string FLAG_RESTART_APPLICATION = "FLAG_RESTART_APPLICATION";
        public const string MESSAGE_ID = "MESSAGE_ID";
        public const string SUM_INPUT_ACTIVITY_TEXT = "SUM_INPUT_ACTIVITY_TEXT";
        public const string SUM_INPUT_ACTIVITY_DOT = "SUM_INPUT_ACTIVITY_DOT";
        public const string CARD_ID = "CARD_ID";

        /// <summary>
        /// The current activity (the last one resumed or created), used for dialogs and intents.
        /// </summary>
        public static Context Context { get; set; }

        /// <summary>
        /// Lowercased namespace + "." + class name of the last resumed BaseActivity.
        /// </summary>
        public static string ActiveActivity { get; set; }

        /// <summary>
        /// True from the moment the app opens one of its own screens until the next activity
        /// resumes, so leaving the current screen for it does not close the app.
        /// </summary>
        internal static bool IsOpeningOwnScreen { get; set; }

        public static string GetTextForLoggingTasks(Activity activity, string text)
        {
            return activity.GetType().Name + " " + text + " (active: " + ActiveActivity + ", finishing: " +
                   activity.IsFinishing + ")";
        }

        public static void LogTasksAndBackStackStatistics(Activity activity, string text)
        {
            LpLogger.LOG_I(GetTextForLoggingTasks(activity, text));
        }

        /// <summary>
        /// Runs the action on the UI thread; an exception is logged instead of ending the app.
        /// </summary>
        internal static void RunOnUi(Action action)
        {
            Action safe = () =>
            {
                try
                {
                    action();
                }
                catch (Exception exception)
                {
                    LpLogger.LOG_E("UI action failed", exception);
                }
            };
            Activity activity = Context as Activity;
            if (activity != null)
            {
                activity.RunOnUiThread(safe);
            }
            else
            {
                new Handler(Looper.MainLooper).Post(safe);
            }
        }

        /// <summary>
        /// Starts an activity of the app (ownScreen) or an outside intent from the current context.
        /// </summary>
        private static void Launch(Intent intent, bool ownScreen = false)
        {
            IsOpeningOwnScreen |= ownScreen;
            if (!(Context is Activity))
            {
                intent.AddFlags(ActivityFlags.NewTask);
            }
            Context.StartActivity(intent);
        }

        public void ShowMainScreen()
        {
            RunOnUi(() =>
            {
                Intent intent = new Intent(Context, typeof(MainScreenActivity));
                intent.AddFlags(ActivityFlags.ClearTop | ActivityFlags.SingleTop);
                Launch(intent, true);
            });
        }

        public void UpdateMainScreen()
        {
            RunOnUi(() => (Context as MainScreenActivity)?.Refresh());
        }

        public void UpdatePreviewImage(Card card)
        {
            RunOnUi(() => (Context as MainScreenActivity)?.Refresh());
        }

        public void ExitApplication()
        {
            RunOnUi(() =>
            {
                Activity current = Context as Activity;
                LaunchStartActivity(FLAG_EXIT_APPLICATION);
                current?.Finish();
            });
        }

        public void RestartApplication()
        {
            RunOnUi(() => LaunchStartActivity(FLAG_RESTART_APPLICATION));
        }

        /// <summary>
        /// Brings StartActivity to the top, over the screens above it, with the flag set.
        /// </summary>
        private static void LaunchStartActivity(string flag)
        {
            Intent intent = new Intent(Context, typeof(StartActivity));
            intent.PutExtra(flag, true);
            intent.AddFlags(ActivityFlags.ClearTop);
            Launch(intent, true);
        }

        /// <summary>
        /// Both kinds of URL open in the browser; the app has no embedded web view.
        /// </summary>
        public void OpenUrl(string url, bool openInFullBrowser)
        {
            RunOnUi(() => Launch(new Intent(Intent.ActionView, Android.Net.Uri.Parse(url))));
        }

        public void MakeCall(string phoneNumber)
        {
            RunOnUi(() => Launch(new Intent(Intent.ActionDial, Android.Net.Uri.Parse("tel:" + phoneNumber))));
        }

        public void OpenCheckConnectionSettings()
        {
            RunOnUi(() => Launch(new Intent(Settings.ActionWirelessSettings)));
        }

        public void ShowPopup(string text)
        {
            RunOnUi(() => Toast.MakeText(Context, text, ToastLength.Long).Show());
        }

        public void ShowTechsupportScreen()
        {
            ApplicationMessage.CreateCallToTechsupportMessage();
        }

        public void HideLoadingIndicator()
        {
            RunOnUi(() => (Context as BaseActivity)?.HideLoadingIndicator());
        }

        /// <summary>
        /// Asks for the phone or e-mail that the question names and looks the account up with it.
        /// With canSkip the dialog also has Cancel, which goes on to the main screen.
        /// </summary>
        public void ShowRestoreAccountScreen(Question question, string text, bool canSkip)
        {
            new MessageDialog(text, I18N.OK, answers =>
            {
                string answer = answers[0].Trim();
                bool isPhone = question.Type == QuestionType.EditPhone;
                (Context as BaseActivity)?.ShowLoadingIndicator();
                Engine.ScheduleTask(new RestorePointsTask(isPhone ? null : answer, isPhone ? answer : null));
            }, canSkip ? I18N.CANCEL : null, ShowMainScreen, new[] { question.Text }).ShowMessage();
        }

        /// <summary>
        /// Offers a call to tech support; either button goes on to the main screen.
        /// </summary>
        public void ShowRestoreAccountTechsupportScreen(string text)
        {
            new MessageDialog(text, I18N.CALL, answers =>
            {
                ShowMainScreen();
                MakeCall(LpBackend.Instance.TechSupportPhoneToCall);
            }, I18N.CANCEL, ShowMainScreen, new string[0]).ShowMessage();
        }

        /// <summary>
        /// Asks for the SMS code. OK keeps the screen open under the server's answer, so that after
        /// a wrong code the code can be typed again; any other answer closes it, as does Cancel.
        /// </summary>
        public void ShowPhoneConfirmationEnterCodeScreen()
        {
            string text = Application.Context.Resources.GetString(Resource.String.sms_code_text);
            string hint = Application.Context.Resources.GetString(Resource.String.sms_code_hint);
            MessageDialog screen = null;
            screen = new MessageDialog(text, I18N.OK, answers =>
            {
                screen.ShowMessage();
                Engine.ScheduleTask(new PhoneConfirmationFinalTask(answers[0].Trim(), successContinuationAction: () =>
                {
                    if (!Engine.Instance.MessageCenter.Contains(MessageLogicType.WrongPhoneConfirmationSmsCode))
                    {
                        RunOnUi(screen.Dismiss);
                    }
                }));
            }, I18N.CANCEL, null, new[] { hint });
            screen.ShowMessage();
        }

        /// <summary>
        /// One field per question; OK stores the answers in the questions and sends the order.
        /// </summary>
        public void ShowDeliveryOrderFormScreen(List<Question> questions, string formText)
        {
            questions = questions ?? new List<Question>();
            new MessageDialog(formText, I18N.OK, answers =>
            {
                lock (Model.Lock)
                {
                    for (int i = 0; i < questions.Count; i++)
                    {
                        questions[i].Answer = answers[i];
                    }
                }
                Engine.ScheduleTask(new SendDeliveryOrderTask());
            }, I18N.CANCEL, null, questions.Select(question => question.Text).ToArray()).ShowMessage();
        }

        public IFrontendMessage CreateFrontendMessage(Message message)
        {
            ServerMessage serverMessage = message as ServerMessage;
            if (serverMessage != null && serverMessage.Points > 0)
            {
                return SuperPointsDialogFragment.NewInstance(serverMessage.Id);
            }
            return new MessageDialog(message);
        }

        public void OnLoadingProgressChanged(int progress)
        {
            RunOnUi(() => (Context as BaseActivity)?.UpdateLoadingProgress(progress));
        }
    }
}
