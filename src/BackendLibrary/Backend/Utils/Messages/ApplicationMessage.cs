/*
 * Builds the app's modal dialogs. Each static factory fills an ApplicationMessage with a logic
 * type, text, button captions and click callbacks, then queues it with
 * Engine.Instance.MessageCenter.AddMessage. The optional members (check box text, hint, selection
 * list, SMS card, update info, present) travel with the message beside the captions. Callbacks
 * pass the user's choice on to LpBackend, the engine or the front end. Where a callback must read
 * what the user typed, ticked or picked, the factory first builds the message with a placeholder
 * callback, then swaps in one that reads message.FrontendMessage when clicked. Several callbacks
 * also change the shared model and schedule an immediate save.
 */
#region


using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Backend.ModelFolder;
using BackendLibrary.Backend.ModelFolder.Cards;
using BackendLibrary.Backend.ModelFolder.Cards.Coupons;
using BackendLibrary.Backend.TasksFolder;
using BackendLibrary.FrontendInterface;
using BackendLibrary.SocialNetworks;
using BackendLibrary.Utils.i18n;

using System;
using System.Collections.Generic;
using System.Linq;



#endregion

namespace BackendLibrary.Backend.Utils.Messages
{
    /// <summary>
    /// Adds button captions, callbacks and optional extra controls to the base Message, whose
    /// constructor gets only the logic type and text. The two button callbacks are assigned here
    /// but stay writable, and several factories overwrite them after construction and before
    /// queuing.
    /// </summary>
    public class ApplicationMessage : Message
    {
        /// <summary>
        /// Set only through the constructor. No factory in this class passes a value, including the
        /// redeem factories that fill this slot with a positional null, so messages built here
        /// leave it null.
        /// </summary>
        public readonly string DoNotDisturbText;

        public readonly string BeelineUri;

        /// <summary>
        /// The present a redeem dialog is about. Only the three redeem-confirmation factories set
        /// it, passing the present positionally right after a null doNotDisturbText.
        /// </summary>
        public readonly Present PresentToRedeem;

        public readonly Present PresentToLeaveValidationScreen;

        private readonly List<Language> Languages;

        private readonly List<City> Cities;

        /// <summary>
        /// Entries for a selector control. The city and language factories fill it with item names
        /// and the delivery factory with two localized captions. The callbacks map the chosen
        /// string back by comparing text, not by position, so the entries double as lookup keys.
        /// </summary>
        public readonly List<string> SelectionList;

        /// <summary>
        /// Set by the force and polite update factories. Their button lambdas capture the
        /// updateInfo argument directly instead of reading this member back.
        /// </summary>
        public readonly UpdateInfo UpdateInfo;

        /// <summary>
        /// Set only by the SMS donation factory, whose positive callback reads it back as
        /// message.PayBySmsCard when the SMS is sent.
        /// </summary>
        public readonly PayBySmsCard PayBySmsCard;

        public readonly List<string> DeliveryOptions;

        /// <summary>
        /// Position in SelectionList the selector starts on. It is 0, the first entry, when the
        /// caller gives no index or no current item matches.
        /// </summary>
        public readonly int CurrentSelectedIndex;

        /// <summary>
        /// Caption of the positive button; every factory here supplies one, either a localized
        /// constant or a caller-given string.
        /// </summary>
        public readonly string PositiveText;

        /// <summary>
        /// Caption of the second button. Factories that build a single-button dialog, such as
        /// CreateOkMessage or CreateLowSpaceMessage, leave it null.
        /// </summary>
        public readonly string NegativeText;

        /// <summary>
        /// Only the rate-the-app factory sets it, and that dialog's negative callback reads the box
        /// back through IMessageWithCheckBox.
        /// </summary>
        public readonly string CheckBoxText;

        /// <summary>
        /// Placeholder for the feedback text field, set only by
        /// CreateLeaveFeedbackAfterBonusCardValidationMessage.
        /// </summary>
        public readonly string Hint;

        /// <summary>
        /// Optional parts are named arguments; a message shows a text field, check box or selection
        /// list only when the matching argument is given.
        /// </summary>
        public ApplicationMessage(MessageLogicType logicType, string text, string positiveText,
                                  PositiveButtonClick positiveButtonCallback,
                                  NegativeButtonClick negativeButtonCallback = null, string doNotDisturbText = null,
                                  Present presentToRedeem = null, string negativeText = null, string checkBoxText = null,
                                  string hint = null, PayBySmsCard payBySmsCard = null, UpdateInfo updateInfo = null,
                                  List<string> selectionList = null, int selectionIndex = 0)
            : base(logicType, text)
        {
            // Every argument is copied as given and no defaults are filled in. A null negative
            // callback stays null, which is why most factories pass an empty lambda to get a
            // harmless second button.
            PositiveText = positiveText;
            // The callbacks are set here after the base constructor, which knows nothing of
            // buttons. Factories that need the finished message inside a callback replace these
            // values after construction.
            PositiveButtonCallback = positiveButtonCallback;
            NegativeButtonCallback = negativeButtonCallback;
            DoNotDisturbText = doNotDisturbText;
            PresentToRedeem = presentToRedeem;
            NegativeText = negativeText;
            CheckBoxText = checkBoxText;
            Hint = hint;
            PayBySmsCard = payBySmsCard;
            UpdateInfo = updateInfo;
            SelectionList = selectionList;
            CurrentSelectedIndex = selectionIndex;
        }


        /// <summary>
        /// One OK button with an empty callback; only the caller's text changes between uses.
        /// </summary>
        public static void CreateAllValidationCodesFailedUpMessage(string text)
        {
            Engine.Instance.MessageCenter.AddMessage(new ApplicationMessage(MessageLogicType.AllValidationCodesFailedUp,
                                                                            text, I18N.OK,
                                                                            () =>
                                                                            {
                                                                            }));
        }


        /// <summary>
        /// First-launch failure offers two ways out: the positive Call button contacts tech support
        /// through the backend, and the negative Exit button quits the application.
        /// </summary>
        public static void CreateFirstLaunchFailedUpMessage()
        {
            Engine.Instance.MessageCenter.AddMessage(new ApplicationMessage(MessageLogicType.FirstLaunchFailedUp,
                                                                            I18N.FAILED_FIRST_LAUNCH, I18N.CALL,
                                                                            () =>
                                                                            {
                                                                                LpBackend.Instance.MakeCallToTechsupport
                                                                                    ();
                                                                            },
                                                                            () =>
                                                                            {
                                                                                LpBackend.Instance.Frontend.
                                                                                    ExitApplication();
                                                                            }, negativeText: I18N.EXIT));
        }


        /// <summary>
        /// The positive button goes to the backend's enter-promo-code handler. The caller decides
        /// what declining means by passing the negative callback, captioned No promo code.
        /// </summary>
        public static void CreateAskPromoCodeMessage(string text, NegativeButtonClick negativeButtonClick)
        {
            Engine.Instance.MessageCenter.AddMessage(new ApplicationMessage(MessageLogicType.AskPromoCode,
                                                                            text, I18N.ENTER_PROMO_CODE,
                                                                            () =>
                                                                            {
                                                                                LpBackend.Instance.
                                                                                    OnClickedEnterPromoCodeButtonOnAskPromoCodeMessage
                                                                                    ();
                                                                            }, negativeButtonClick,
                                                                            negativeText: I18N.NO_PROMO_CODE));
        }


        /// <summary>
        /// Both callbacks come from the caller; only the negative caption is chosen here. Twitter
        /// gets a plain Cancel, and every other network type gets the do-not-install wording.
        /// </summary>
        public static void CreateAskAboutNativeAppAndroidMessage(SocialNetworkType type,
                                                                 PositiveButtonClick positiveButtonClick,
                                                                 NegativeButtonClick negativeButtonClick)
        {
            Engine.Instance.MessageCenter.AddMessage(new ApplicationMessage(MessageLogicType.NativeAppAndroid,
                                                                            I18N.NATIVE_APP_RECOMMENDED_ANDROID,
                                                                            I18N.NATIVE_APP_INSTALL_ANDROID,
                                                                            positiveButtonClick, negativeButtonClick,
                                                                            negativeText: type ==
                                                                                          SocialNetworkType.Twitter ?
                                                                                          I18N.CANCEL :
                                                                                          I18N.
                                                                                          NATIVE_APP_NOT_INSTALL_ANDROID));
        }


        /// <summary>
        /// Built in two steps because the negative callback must read the check box of this same
        /// message. C# does not allow a lambda inside the initializer of message to use message, so
        /// an empty lambda is passed first and replaced before the message is queued.
        /// </summary>
        public static void CreateAskToRateAppOnMarketMessage()
        {
            try
            {
                var message = new ApplicationMessage(MessageLogicType.AskToRateApplicationOnMarket,
                                                     I18N.PLEASE_LEAVE_COMMENT_IN_APP_STORE,
                                                     I18N.LEAVE_COMMENT_IN_APP_STORE,
                                                     () =>
                                                     {
                                                         // Agreeing needs no input from the view, so this
                                                         // callback can be given directly in the constructor.
                                                         LpBackend.Instance.OnAskToRateAppOnMarketMessageboxButtonPressed
                                                             (RateAppOnMarketAnswerType.Agree);
                                                     }, () =>
                                                     {
                                                     }, checkBoxText: I18N.DONT_ASK_ME_AGAIN,
                                                     negativeText: I18N.LATER);
                // Reads the check box only at click time. A ticked box gives NeverAsk. An unticked
                // box, or a view that does not implement IMessageWithCheckBox (the as cast gives
                // null), gives Late.
                message.NegativeButtonCallback = delegate
                                                 {
                                                     var messageWithCheckBox = message.FrontendMessage as
                                                                               IMessageWithCheckBox;
                                                     var clickType = messageWithCheckBox != null &&
                                                                     messageWithCheckBox.GetCheckBoxState() ?
                                                                     RateAppOnMarketAnswerType.NeverAsk :
                                                                     RateAppOnMarketAnswerType.Late;
                                                     LpBackend.Instance.OnAskToRateAppOnMarketMessageboxButtonPressed
                                                         (clickType);
                                                 };
                // Queued only after the negative callback is replaced, so the placeholder is never
                // what a click runs.
                Engine.Instance.MessageCenter.AddMessage(message);
            }
            catch (Exception)
            {
                // Any exception while building or queuing the message ends here. The message
                // center's IsMessageShowing flag is then reset to false, so the center is not left
                // marked as showing this dialog.
                Engine.Instance.MessageCenter.IsMessageShowing = false;
            }
        }


        /// <summary>
        /// Settings opens the connection settings and Try again restarts the engine. Both are
        /// method groups, so the front end and engine instances they act on are fixed when the
        /// message is built, not when the button is clicked.
        /// </summary>
        public static void CreateFirstLaunchNoInternetMessage(string text)
        {
            Engine.Instance.MessageCenter.AddMessage(new ApplicationMessage(MessageLogicType.FirstLaunchNoInternet, text,
                                                                            I18N.SETTINGS,
                                                                            LpBackend.Instance.Frontend.
                                                                                OpenCheckConnectionSettings,
                                                                            Engine.Instance.Restart,
                                                                            negativeText: I18N.TRY_AGAIN));
        }


        /// <summary>
        /// Single OK with an empty callback; the dialog only informs.
        /// </summary>
        public static void CreateNoInternetMessage()
        {
            Engine.Instance.MessageCenter.AddMessage(new ApplicationMessage(MessageLogicType.NoInternetCommonLaunch,
                                                                            I18N.NO_INTERNET, I18N.OK,
                                                                            () =>
                                                                            {
                                                                            }));
        }


        /// <summary>
        /// Same Exit choice as the failed first launch, but the positive button is Try again and
        /// restarts the engine instead of calling tech support.
        /// </summary>
        public static void CreateServiceUnavailableFirstLaunchMessage()
        {
            Engine.Instance.MessageCenter.AddMessage(new ApplicationMessage(
                                                         MessageLogicType.ServiceUnavailableFirstLaunch,
                                                         I18N.FAILED_FIRST_LAUNCH_SERVICE_UNVAILABLE,
                                                         I18N.TRY_AGAIN, Engine.Instance.Restart,
                                                         () =>
                                                         {
                                                             LpBackend.Instance.Frontend.ExitApplication();
                                                         }, negativeText: I18N.EXIT));
        }


        /// <summary>
        /// Not-first-launch variant: a single OK with an empty callback, with no restart or exit
        /// offered.
        /// </summary>
        public static void CreateServiceUnavaliableNotFirstLaunchMessage()
        {
            Engine.Instance.MessageCenter.AddMessage(new ApplicationMessage(
                                                         MessageLogicType.ServiceUnavaliableCommonLaunch,
                                                         I18N.SERVICE_UNVAILABLE, I18N.OK,
                                                         () =>
                                                         {
                                                         }));
        }


        public static void CreateCafeWiFiInternetAtFirstLaunchMessage()
        {
            // The partner id is appended as the query value; with PartnerId 42 the string ends in
            // partnerId=42. The lambda captures this finished string, so the address stays fixed
            // for the life of this dialog.
            string networkTestUrl = "http://rewards-app.example/internetTest?partnerId=" + LpBackend.Instance.PartnerId;
            // Continue opens the test page with OpenUrl and true as second argument. At first
            // launch the negative button restarts the engine under a Try again caption.
            Engine.Instance.MessageCenter.AddMessage(new ApplicationMessage(
                                                         MessageLogicType.CafeWiFiInternetAtFirstLaunch,
                                                         I18N.CHECK_CAFE_INTERNET_ACCESS,
                                                         I18N.CONTINUE,
                                                         () => LpBackend.Instance.Frontend.OpenUrl(networkTestUrl
                                                                                               , true),
                                                         Engine.Instance.Restart, negativeText: I18N.TRY_AGAIN));
        }

        /// <summary>
        /// Same page and text as the first-launch version above. Here the negative button is an
        /// empty Cancel instead of a restart.
        /// </summary>
        public static void CreateCafeWiFiInternetNotAtFirstLaunchMessage()
        {
            // Built the same way as in the first-launch factory, from the partner id read now.
            string networkTestUrl = "http://rewards-app.example/internetTest?partnerId=" + LpBackend.Instance.PartnerId;
            Engine.Instance.MessageCenter.AddMessage(new ApplicationMessage(
                                                         MessageLogicType.CafeWiFiInternetNotAtFirstLaunch,
                                                         I18N.CHECK_CAFE_INTERNET_ACCESS,
                                                         I18N.CONTINUE,
                                                         () => LpBackend.Instance.Frontend.OpenUrl(networkTestUrl
                                                                                               , true),
                                                         () =>
                                                         {
                                                         }, negativeText: I18N.CANCEL));
        }


        /// <summary>
        /// Settings-or-restart, the same pair of actions as CreateFirstLaunchNoInternetMessage, but
        /// with the Wi-Fi check text.
        /// </summary>
        public static void CreateCheckConnectionSettingsAtFirstLaunchMessage()
        {
            Engine.Instance.MessageCenter.AddMessage(new ApplicationMessage(
                                                         MessageLogicType.CheckConnectionSettingsAtFirstLaunch,
                                                         I18N.CHECK_WIFI_CONNECTION,
                                                         I18N.SETTINGS,
                                                         LpBackend.Instance.Frontend.OpenCheckConnectionSettings,
                                                         Engine.Instance.Restart, negativeText: I18N.TRY_AGAIN));
        }

        /// <summary>
        /// Differs from the first-launch factory above only in the empty Cancel callback that
        /// replaces the restart.
        /// </summary>
        public static void CreateCheckConnectionSettingsNotAtFirstLaunchMessage()
        {
            Engine.Instance.MessageCenter.AddMessage(new ApplicationMessage(
                                                         MessageLogicType.CheckConnectionSettingsAtFirstLaunch,
                                                         I18N.CHECK_WIFI_CONNECTION,
                                                         I18N.SETTINGS,
                                                         LpBackend.Instance.Frontend.OpenCheckConnectionSettings,
                                                         () =>
                                                         {
                                                         }, negativeText: I18N.CANCEL));
        }


        /// <summary>
        /// Shown when online tech support cannot open for lack of a connection. It offers the same
        /// Settings and empty Cancel buttons as the Wi-Fi check outside first launch.
        /// </summary>
        public static void CreateCantOpenOnlineTechsupportCheckConnectionSettingsMessage()
        {
            Engine.Instance.MessageCenter.AddMessage(new ApplicationMessage(
                                                         MessageLogicType.CheckConnectionSettingsAtFirstLaunch,
                                                         I18N.ONLINE_TECHSUPPORT_NO_INTERNET,
                                                         I18N.SETTINGS,
                                                         LpBackend.Instance.Frontend.OpenCheckConnectionSettings,
                                                         () =>
                                                         {
                                                         }, negativeText: I18N.CANCEL));
        }


        /// <summary>
        /// The caller supplies the text and both captions. Cancel is lasting: it sets the
        /// do-not-ask flag both in the static Engine field and in the model, schedules an immediate
        /// save, and only then tells the backend about the cancel.
        /// </summary>
        public static void CreateEnterPromoCodeMessage(string text, string okButtonText, string cancelButtonText)
        {
            // The positive lambda here is a placeholder, replaced below once message exists.
            var message = new ApplicationMessage(MessageLogicType.EnterPromoCode, text, okButtonText, () =>
                                                                                                       {
                                                                                                       },
                                                 () =>
                                                 {
                                                     Engine.DoNotAskUserAboutPromoCodeAnymore = true;
                                                     Engine.Instance.Model.DoNotAskUserAboutPromoCodeAnymore = true;
                                                     Engine.ScheduleSaveModelImmediately();
                                                     LpBackend.Instance.
                                                         OnClickedCancelButtonOnAnyPromoCodeEnteringMessagebox();
                                                 }, negativeText: cancelButtonText);
            // Replaces the placeholder; it needs message itself to reach the typed code, so it can
            // only be assigned after construction. The cast result is used without a null check,
            // so the view must implement IMessageWithTextField.
            message.PositiveButtonCallback = () =>
                                             LpBackend.Instance.
                                                 OnClickedOkButtonOnPromoCodeEnteringMessagebox((message.
                                                                                                     FrontendMessage as
                                                                                                 IMessageWithTextField).
                                                                                                    GetTextFieldAnswer
                                                     ());
            Engine.Instance.MessageCenter.AddMessage(message);
        }


        /// <summary>
        /// Dialog text and positive caption both come from the card. Cancel is an empty lambda.
        /// </summary>
        public static void CreateSmsDonationMessage(PayBySmsCard payBySmsCard)
        {
            var message = new ApplicationMessage(MessageLogicType.SmsDonation,
                                                 payBySmsCard.SmsPaymentDetails,
                                                 payBySmsCard.
                                                     PaymentButtonText, () =>
                                                                        {
                                                                        }, () =>
                                                                           {
                                                                           }, negativeText: I18N.CANCEL,
                                                 payBySmsCard: payBySmsCard);

            // Sends whatever the user typed, together with the card stored on the message. As in
            // the promo-code dialog, this callback is set after construction because it refers to
            // message.
            message.PositiveButtonCallback = () =>
                                             LpBackend.Instance.
                                                 OnClickedSendDonationSms((message.FrontendMessage as
                                                                           IMessageWithTextField).GetTextFieldAnswer
                                                                              (), message.PayBySmsCard);
            Engine.Instance.MessageCenter.AddMessage(message);
        }


        /// <summary>
        /// Both buttons clear NeedToAskFeedbackAfterBonuscardValidation, so the request counts as
        /// answered whichever way the user leaves, and both end on the main screen. The star rating
        /// is read and passed on even for Not now.
        /// </summary>
        public static void CreateLeaveFeedbackAfterBonusCardValidationMessage(string text)
        {
            var message = new ApplicationMessage(MessageLogicType.LeaveFeedbackAfterBonusCardValidation,
                                                 text, I18N.RATE,
                                                 () =>
                                                 {
                                                 }, () =>
                                                    {
                                                    }, hint: I18N.YOU_CAN_LEAVE_COMMENT_HERE,
                                                 negativeText: I18N.NOT_NOW);
            // The Not now path clears the flag and schedules the save before it reads the view.
            // The rating then goes to the backend's late handler, and the main screen is shown.
            message.NegativeButtonCallback = delegate
                                             {
                                                 Engine.Instance.Model.NeedToAskFeedbackAfterBonuscardValidation =
                                                     false;
                                                 Engine.ScheduleSaveModelImmediately();

                                                 int rating =
                                                     (message.FrontendMessage as
                                                      IMessageWithStarsAndTextField).GetRatingNumber();
                                                 LpBackend.Instance.OnClickedLateButtonOnFeedbackMessage(rating);
                                                 LpBackend.Instance.Frontend.ShowMainScreen();
                                             };
            // The Submit path clears the flag, reads text and rating from the same
            // IMessageWithStarsAndTextField view, and submits them as FeedbackType.Default. It
            // shows the main screen and schedules the save last.
            message.PositiveButtonCallback = () =>
                                             {
                                                 Engine.Instance.Model.NeedToAskFeedbackAfterBonuscardValidation =
                                                     false;
                                                 string feedbackText = (message.FrontendMessage as
                                                                  IMessageWithStarsAndTextField).GetTextFieldAnswer();
                                                 int rating =
                                                     (message.FrontendMessage as
                                                      IMessageWithStarsAndTextField).GetRatingNumber();
                                                 LpBackend.Instance.
                                                     OnClickedSubmitButtonOnFeedbackMessagebox(feedbackText, rating,
                                                                                               FeedbackType.Default);
                                                 LpBackend.Instance.Frontend.ShowMainScreen();
                                                 Engine.ScheduleSaveModelImmediately();
                                             };
            Engine.Instance.MessageCenter.AddMessage(message);
        }


        /// <summary>
        /// Confirms leaving the teaspoon validation screen. OK runs the caller's action and Cancel
        /// does nothing. It reuses the digital-validation wording and the present-validation logic
        /// type.
        /// </summary>
        public static void CreateTeaspoonLeaveValidationMessage(Action action)
        {
            string text = I18N.CONFIRM_CLOSE_VALIDATION_SCREEN_DIGITAL_VALIDATION;
            Engine.Instance.MessageCenter.AddMessage(new ApplicationMessage(MessageLogicType.LeavingDialogFromPresentValidationScreen, text,
                                                                            I18N.OK, () => action(),
                                                                            () =>
                                                                            {
                                                                            }, negativeText: I18N.CANCEL));
        }


        /// <summary>
        /// Decides how leaving a present's validation screen proceeds. A card that is not a Present
        /// exits at once. For a Present, a menu-sourced one is first removed from the model's menu
        /// and a menu sync is scheduled. Presents not for points then exit without asking, and
        /// presents for points get a confirmation dialog.
        /// </summary>
        public static void CreateLeavePresentValidationMessage(int presentId)
        {
            Card card = Engine.Instance.Model.GetCard(presentId);
            // A null from GetCard also fails this type test and falls through to the final exit
            // call.
            if (card is Present)
            {
                // The menu removal happens before the points check, so it applies to every
                // menu-sourced present, whether or not a dialog follows.
                if ((card as Present).IsCardFromMenu())
                {
                    MenuCard menuCardById = Engine.Instance.Model.Menu.FindMenuItemById(presentId);
                    // The item may already be missing from the local menu. Removal is then
                    // skipped, but the sync is still scheduled.
                    if (menuCardById != null)
                    {
                        Engine.Instance.Model.Menu.RemoveMenuItem(menuCardById);
                    }
                    Engine.ScheduleTaskImmediately(new SyncMenuTask(false));
                }
                // Presents not bought for points leave straight away with no confirmation and no
                // extra flag.
                if (!(card as Present).IsCardForPoints())
                {
                    LpBackend.Instance.OnExitFromPresentValidationScreen(presentId);
                    return;
                }
                string text = I18N.CONFIRM_CLOSE_VALIDATION_SCREEN;
                // A non-empty digital validation code selects the wording that mentions it. A null
                // or empty code keeps the plain confirmation.
                if (!string.IsNullOrEmpty((card as Present).DigitalValidationCode))
                {
                    text = I18N.CONFIRM_CLOSE_VALIDATION_SCREEN_DIGITAL_VALIDATION;
                }
                // Only OK leaves the screen; Cancel's empty lambda keeps the user on it.
                Engine.Instance.MessageCenter.AddMessage(new ApplicationMessage(
                                                             MessageLogicType.LeavingDialogFromPresentValidationScreen,
                                                             text, I18N.OK, () =>
                                                                            {
                                                                                LpBackend.Instance.
                                                                                    OnExitFromPresentValidationScreen
                                                                                    (presentId);
                                                                            }, () =>
                                                                               {
                                                                               }, negativeText: I18N.CANCEL));
                return;
            }
            // Reached only for non-Present cards, including null. The extra true argument is the
            // one difference from the other exit calls.
            LpBackend.Instance.OnExitFromPresentValidationScreen(presentId, true);
        }


        /// <summary>
        /// The only button exits the application. No negative caption or callback is given.
        /// </summary>
        public static void CreateLowSpaceMessage()
        {
            Engine.Instance.MessageCenter.AddMessage(new ApplicationMessage(MessageLogicType.DeviceLowSpace,
                                                                            I18N.LOW_SPACE, I18N.EXIT,
                                                                            () =>
                                                                            {
                                                                                LpBackend.Instance.Frontend.
                                                                                    ExitApplication();
                                                                            }));
        }


        /// <summary>
        /// Generic one-button dialog for any logic type, captioned OK.
        /// </summary>
        public static void CreateOkMessage(MessageLogicType type, string text,
                                           PositiveButtonClick positiveButtonCallback = null)
        {
            // A null callback is replaced by an empty lambda, so the message always carries a
            // positive callback to invoke.
            if (positiveButtonCallback == null)
            {
                positiveButtonCallback = () =>
                                         {
                                         };
            }
            Engine.Instance.MessageCenter.AddMessage(new ApplicationMessage(type, text, I18N.OK, positiveButtonCallback));
        }


        /// <summary>
        /// The number TechSupportPhoneToCall is read inside the lambda, so it is taken when Call is
        /// clicked, not when the message is built. Cancel does nothing.
        /// </summary>
        public static void CreateCallToTechsupportMessage()
        {
            Engine.Instance.MessageCenter.AddMessage(new ApplicationMessage(MessageLogicType.CallToTechSupport,
                                                                            I18N.CALL_TO_TECHSUPPORT_HINT, I18N.CALL,
                                                                            () =>
                                                                            {
                                                                                LpBackend.Instance.Frontend.
                                                                                    MakeCall(
                                                                                        LpBackend.Instance.
                                                                                                 TechSupportPhoneToCall
                                                                                             );
                                                                            },
                                                                            () =>
                                                                            {
                                                                            }, negativeText: I18N.CANCEL));
        }


        /// <summary>
        /// OK restarts the engine and Exit quits. Both are method groups bound to the engine
        /// instance and front end that exist when the message is built.
        /// </summary>
        public static void CreatePleaseRestartAppMessage()
        {
            Engine.Instance.MessageCenter.AddMessage(new ApplicationMessage(MessageLogicType.PleaseRestartApp,
                                                                            I18N.PLEASE_RESTART_APP, I18N.OK,
                                                                            Engine.Instance.Restart,
                                                                            LpBackend.Instance.Frontend.ExitApplication,
                                                                            negativeText: I18N.EXIT));
        }


        /// <summary>
        /// The caller supplies the text and what Continue does; Cancel is an empty lambda.
        /// </summary>
        public static void CreateProceedPayWithPointsMessage(string text, PositiveButtonClick positiveButtonCallback)
        {
            Engine.Instance.MessageCenter.AddMessage(new ApplicationMessage(MessageLogicType.PayWithPoints, text,
                                                                            I18N.CONTINUE, positiveButtonCallback,
                                                                            () =>
                                                                            {
                                                                            }, negativeText: I18N.CANCEL));
        }


        /// <summary>
        /// Chooses the wording by overwriting text in order, so the last matching test wins. A
        /// digital code beats hide_points_everywhere, which beats
        /// validate-present-without-removing-points, which beats the priced default. Example: both
        /// features on and no code gives GET_PRESENT_WITHOUT_POINTS; add a code and it becomes
        /// GET_PRESENT_DIGITAL_VALIDATION_CODE.
        /// </summary>
        public static void CreateRedeemPresentMessage(Present present)
        {
            // GetPrice runs here even when a later branch replaces this text.
            string text = I18N.GET_PRESENT(present.GetPrice());
            if (LpBackend.Instance.IsFeatureActive("validate-present-without-removing-points"))
            {
                text = I18N.GET_PRESENT_WITHOUT_REMOVING_POINTS;
            }
            if (LpBackend.Instance.IsFeatureActive("hide_points_everywhere"))
            {
                text = I18N.GET_PRESENT_WITHOUT_POINTS;
            }
            if (!string.IsNullOrEmpty(present.DigitalValidationCode))
            {
                text = I18N.GET_PRESENT_DIGITAL_VALIDATION_CODE;
            }
            // The positional null fills doNotDisturbText and present fills presentToRedeem, so the
            // dialog carries the whole present. The Continue callback passes only its Id to the
            // backend.
            Engine.Instance.MessageCenter.AddMessage(new ApplicationMessage(MessageLogicType.RedeemPresent,
                                                                            text, I18N.CONTINUE,
                                                                            () =>
                                                                            LpBackend.Instance.
                                                                                OnClickedProceedButtonOnRedeemMessageBoxOnPresentScreen
                                                                                (present.Id),
                                                                            () =>
                                                                            {
                                                                            }, null, present, negativeText: I18N.CANCEL));
        }


        /// <summary>
        /// Teaspoon variant: always the priced teaspoon wording, with no feature or digital-code
        /// checks, and its own backend handler for Continue.
        /// </summary>
        public static void CreateRedeemTeaspoonMessage(Present present)
        {
            Engine.Instance.MessageCenter.AddMessage(new ApplicationMessage(MessageLogicType.TeaspoonRedeemPresent,
                                                                            I18N.TEASPOON_GET_PRESENT(present.GetPrice()),
                                                                            I18N.CONTINUE,
                                                                            () =>
                                                                            LpBackend.Instance.
                                                                                OnClickedProceedButtonOnTeaspoonRedeemMessageBoxOnPresentScreen
                                                                                (present.Id),
                                                                            () =>
                                                                            {
                                                                            }, null, present, negativeText: I18N.CANCEL));
        }


        /// <summary>
        /// Asks whether to take the same present again. Unlike the redeem dialogs, it does not
        /// store the present on the message; it only captures its Id in the Yes callback.
        /// </summary>
        public static void CreateRedeemAnotherOnePresentTeaspoonMessage(Present present)
        {
            Engine.Instance.MessageCenter.AddMessage(new ApplicationMessage(MessageLogicType.TeaspoonRedeemPresentOneMore,
                                                                            I18N.TEASPOON_GET_ONE_MORE_SAME_PRESENT,
                                                                            I18N.YES,
                                                                            () =>
                                                                            LpBackend.Instance.
                                                                                OnClickedOkButtonOnTeaspoonRedeemAnotherPresent
                                                                                (present.Id),
                                                                            () =>
                                                                            {
                                                                            }, negativeText: I18N.NO));
        }


        /// <summary>
        /// One OK button with an empty callback, showing the remote validation hint.
        /// </summary>
        public static void CreateRedeemPresentSuccessMessage()
        {
            Engine.Instance.MessageCenter.AddMessage(new ApplicationMessage(MessageLogicType.RedeemPresentSuccess,
                                                                            I18N.REMOTE_PRESENT_VALIDATION_HINT,
                                                                            I18N.OK, () =>
                                                                                     {
                                                                                     }));
        }


        /// <summary>
        /// Remote variant of the redeem confirmation. It stores the present the same way and sends
        /// its Id to the remote-redeem handler.
        /// </summary>
        public static void CreateRedeemRemotePresentMessage(Present present)
        {
            Engine.Instance.MessageCenter.AddMessage(new ApplicationMessage(
                                                         MessageLogicType.RedeemRemotePresent,
                                                         I18N.GET_REMOTE_PRESENT(present.GetPrice()), I18N.CONTINUE,
                                                         () =>
                                                         LpBackend.Instance.
                                                             OnClickedProceedButtonOnRedeemRemoteMessageBoxOnPresentScreen
                                                             (present.Id), () =>
                                                                           {
                                                                           }, null, present, negativeText: I18N.CANCEL));
        }


        /// <summary>
        /// Builds the selector from city names and starts it on the model's selected city. Example:
        /// cities (1, A) and (2, B) with SelectedCityId 2 give list [A, B] and index 1. With no
        /// matching id the index stays 0. IndexOf returns the first equal name, so two cities
        /// sharing a name both start on the first one.
        /// </summary>
        public static void CreateSelectCityMessage(string text, List<City> cities,
                                                   string positiveButtonText,
                                                   string negativeButtonText, NegativeButtonClick negativeButtonClick)
        {
            var selectionList = cities.Select(city => city.Name).ToList();
            City selectedCity = cities.FirstOrDefault(city => city.Id == Engine.Instance.Model.SelectedCityId);
            int selectionIndex = 0;
            if (selectedCity != null)
            {
                selectionIndex = selectionList.IndexOf(selectedCity.Name);
            }
            // The positive lambda is a placeholder; the real one needs message to read the
            // selector.
            var message = new ApplicationMessage(MessageLogicType.SelectCity, text, positiveButtonText,
                                                 () =>
                                                 {
                                                 }, negativeButtonClick, negativeText: negativeButtonText,
                                                 selectionList: selectionList, selectionIndex: selectionIndex);
            // The answer comes back as a name. The first city with that name supplies the id, and
            // if no city matches, the id stays -1, which is still passed on below.
            message.PositiveButtonCallback = delegate
                                             {
                                                 string answer =
                                                     (message.FrontendMessage as IMessageSelectAnswer).GetSelectorAnswer
                                                         ();
                                                 int cityId = -1;
                                                 foreach (City city in cities.Where(city => city.Name == answer))
                                                 {
                                                     cityId = city.Id;
                                                     break;
                                                 }
                                                 // An unchanged choice is ignored only when the
                                                 // dialog has a non-blank negative caption. Without
                                                 // one, the backend is told even if the same city is
                                                 // picked again. Example: SelectedCityId 2 and the
                                                 // user keeps B; with caption Cancel the callback
                                                 // returns, with a null caption it calls
                                                 // OnSelectedOnSelectCityMessage(2).
                                                 if ((Engine.Instance.Model.SelectedCityId == cityId) &&
                                                     !string.IsNullOrWhiteSpace(negativeButtonText))
                                                 {
                                                     return;
                                                 }
                                                 LpBackend.Instance.OnSelectedOnSelectCityMessage(cityId);
                                             };
            Engine.Instance.MessageCenter.AddMessage(message);
        }

        /// <summary>
        /// Same flow as the city selector, over languages and SelectedLanguageId, with the same
        /// start index, duplicate-name and -1 behaviour.
        /// </summary>
        public static void CreateSelectLanguageMessage(string text, List<Language> languages,
                                                   string positiveButtonText,
                                                   string negativeButtonText, NegativeButtonClick negativeButtonClick)
        {
            var selectionList = languages.Select(language => language.Name).ToList();
            Language selectedLanguage = languages.FirstOrDefault(language => language.Id == Engine.Instance.Model.SelectedLanguageId);
            int selectionIndex = 0;
            if (selectedLanguage != null)
            {
                selectionIndex = selectionList.IndexOf(selectedLanguage.Name);
            }
            var message = new ApplicationMessage(MessageLogicType.SelectLanguage, text, positiveButtonText,
                                                 () =>
                                                 {
                                                 }, negativeButtonClick, negativeText: negativeButtonText,
                                                 selectionList: selectionList, selectionIndex: selectionIndex);
            // Maps the chosen name back to an id exactly as the city callback does.
            message.PositiveButtonCallback = delegate
                                             {
                                                 string answer =
                                                     (message.FrontendMessage as IMessageSelectAnswer).GetSelectorAnswer
                                                         ();
                                                 int languageId = -1;
                                                 foreach (Language language in languages.Where(language => language.Name == answer))
                                                 {
                                                     languageId = language.Id;
                                                     break;
                                                 }
                                                 // Same skip rule as for cities: an unchanged
                                                 // language is ignored only when a non-blank negative
                                                 // caption exists.
                                                 if ((Engine.Instance.Model.SelectedLanguageId == languageId) &&
                                                     !string.IsNullOrWhiteSpace(negativeButtonText))
                                                 {
                                                     return;
                                                 }
                                                 LpBackend.Instance.OnSelectedOnSelectLanguageMessage(languageId);
                                             };
            Engine.Instance.MessageCenter.AddMessage(message);
        }

        /// <summary>
        /// A null text falls back to the generic wrong-code wording. Try again goes back to the
        /// backend's retry handler. Cancel calls the same backend cancel handler as the promo-code
        /// entry dialog, but without setting the do-not-ask flags that dialog's Cancel sets.
        /// </summary>
        public static void CreateWrongPromoCodeMessage(string text = null)
        {
            Engine.Instance.MessageCenter.AddMessage(new ApplicationMessage(MessageLogicType.WrongPromoCode,
                                                                            text ?? I18N.WRONG_CODE, I18N.TRY_AGAIN,
                                                                            () =>
                                                                            LpBackend.Instance.
                                                                                OnClickedTryAgainButtonOnWrongPromoCodeMessagebox
                                                                                (),
                                                                            () =>
                                                                            LpBackend.Instance.
                                                                                OnClickedCancelButtonOnAnyPromoCodeEnteringMessagebox
                                                                                (), negativeText: I18N.CANCEL));
        }


        /// <summary>
        /// Update opens the update address and then queues this same dialog again. So after
        /// returning to the app the user still faces the forced update, and Exit remains the only
        /// other way out. Each Update click adds one new message.
        /// </summary>
        public static void CreateForceUpdateMessage(UpdateInfo updateInfo)
        {
            Engine.Instance.MessageCenter.AddMessage(new ApplicationMessage(MessageLogicType.ForceUpdate,
                                                                            I18N.FORCE_UPDATE, I18N.UPDATE,
                                                                            () =>
                                                                            {
                                                                                LpBackend.Instance.Frontend.OpenUrl(
                                                                                    updateInfo.UpdateUrl, true);
                                                                                CreateForceUpdateMessage(updateInfo);
                                                                            },
                                                                            LpBackend.Instance.Frontend.ExitApplication,
                                                                            negativeText: I18N.EXIT,
                                                                            updateInfo: updateInfo));
        }


        /// <summary>
        /// Polite variant: Update opens the same address but does not re-queue, and Later closes
        /// with no action.
        /// </summary>
        public static void CreatePoliteUpdateMessage(UpdateInfo updateInfo)
        {
            Engine.Instance.MessageCenter.AddMessage(new ApplicationMessage(MessageLogicType.PoliteUpdate,
                                                                            I18N.POLITE_UPDATE, I18N.UPDATE,
                                                                            () =>
                                                                            {
                                                                                LpBackend.Instance.Frontend.OpenUrl(
                                                                                    updateInfo.UpdateUrl, true);
                                                                            }, () =>
                                                                               {
                                                                               }, negativeText: I18N.LATER,
                                                                            updateInfo: updateInfo));
        }


        /// <summary>
        /// Offers delivery or pickup as two localized captions. No selection index is passed, so
        /// the selector starts on the first entry, delivery.
        /// </summary>
        public static void CreateChooseDeliveryFormMessage()
        {
            // The same I18N strings are later compared against the answer, so list entries and
            // comparisons must stay identical.
            var selectorList = new List<string> { I18N.DELIVERY, I18N.PICKUP };
            var message = new ApplicationMessage(MessageLogicType.DeliveryOption, I18N.CHOOSE_DELIVERY_OPTION, I18N.OK,
                                                 () =>
                                                 {
                                                 }, () =>
                                                    {
                                                    }, negativeText: I18N.CANCEL, selectionList: selectorList);
            message.PositiveButtonCallback = delegate
                                             {
                                                 string answer =
                                                     (message.FrontendMessage as IMessageSelectAnswer).GetSelectorAnswer
                                                         ();
                                                 // If the answer matches neither caption, the menu
                                                 // type and screens are left unchanged. Each branch
                                                 // sets Menu.Type before opening the order form with
                                                 // that type's questions and text.
                                                 if (answer == I18N.DELIVERY)
                                                 {
                                                     Engine.Instance.Model.Menu.Type =
                                                         Menu.DeliveryType.Delivery;
                                                     LpBackend.Instance.Frontend.ShowDeliveryOrderFormScreen(
                                                         Engine.Instance.Model.Menu.DeliveryQuestions,
                                                         Engine.Instance.Model.Menu.DeliveryFormText);
                                                 }
                                                 else if (answer == I18N.PICKUP)
                                                 {
                                                     Engine.Instance.Model.Menu.Type =
                                                         Menu.DeliveryType.PickUp;
                                                     LpBackend.Instance.Frontend.ShowDeliveryOrderFormScreen(
                                                         Engine.Instance.Model.Menu.PickUpFormQuestions,
                                                         Engine.Instance.Model.Menu.PickUpFormText);
                                                 }
                                             };
            Engine.Instance.MessageCenter.AddMessage(message);
        }


        /// <summary>
        /// The caller decides what confirming does; Cancel is an empty lambda.
        /// </summary>
        public static void CreateConfirmDeliveryOrderMessage(string text, PositiveButtonClick positiveButtonClick)
        {
            Engine.Instance.MessageCenter.AddMessage(new ApplicationMessage(MessageLogicType.ConfirmOrderDelivery, text,
                                                                            I18N.OK, positiveButtonClick,
                                                                            () =>
                                                                            {
                                                                            }, negativeText: I18N.CANCEL));
        }


        /// <summary>
        /// OK calls TeaspoonValidate on the bonus card held by the model when this message is
        /// built. A method-group delegate keeps that card instance even if the model's BonusCard is
        /// replaced before the click.
        /// </summary>
        public static void CreateTeaspoonApplyYourPresentsMessage()
        {
            Engine.Instance.MessageCenter.AddMessage(new ApplicationMessage(MessageLogicType.TeaspoonApplyYourPresents,
                                                                            I18N.TEASPOON_YOUR_PRESENTS, I18N.OK,
                                                                            Engine.
                                                                                Instance.Model.BonusCard.
                                                                                TeaspoonValidate, 
                                                                            () =>
                                                                            {
                                                                            }, negativeText: I18N.CANCEL));
        }


        /// <summary>
        /// Call dials tech support, with the number read at click time. The negative callback is
        /// passed as null while a Cancel caption is still given.
        /// </summary>
        public static void CreatePhoneConfirmationTechsupportMessage()
        {
            Engine.Instance.MessageCenter.AddMessage(new ApplicationMessage(
                                                         MessageLogicType.
                                                             PhoneConfirmationCommon,
                                                         I18N.PHONE_CONFIRMATION_USE_TECHSUPPORT,
                                                         I18N.CALL, () =>
                                                                    {
                                                                        LpBackend.Instance.Frontend.MakeCall(
                                                                            LpBackend.Instance.TechSupportPhoneToCall);
                                                                    }, null, negativeText: I18N.CANCEL));
        }


        /// <summary>
        /// Named arguments give a single OK button with an empty callback.
        /// </summary>
        public static void CreatePhoneConfirmationPhoneExistsMessage()
        {
            Engine.Instance.MessageCenter.AddMessage(new ApplicationMessage(
                                                         MessageLogicType.
                                                             PhoneConfirmationPhoneExists,
                                                         I18N.PHONE_CONFIRMATION_PHONE_EXISTS,
                                                         positiveText: I18N.OK, positiveButtonCallback: () =>
                                                                                                        {
                                                                                                        }));
        }


        /// <summary>
        /// Single button captioned to retry entering the code. Its callback is empty and no
        /// negative caption is set.
        /// </summary>
        public static void WrongPhoneConfirmationSmsCode()
        {
            Engine.Instance.MessageCenter.AddMessage(new ApplicationMessage(
                                                         MessageLogicType.WrongPhoneConfirmationSmsCode,
                                                         I18N.WRONG_CODE,
                                                         positiveText: I18N.RETRY_ENTER_CODE,
                                                         positiveButtonCallback: () =>
                                                                                 {
                                                                                 }));
        }


        /// <summary>
        /// Named arguments let the captions and callbacks come out of parameter order. Restore goes
        /// to the account-recovery handler and Cancel to Engine.ContinueLoadingCompletedMethod,
        /// both taken when the message is built.
        /// </summary>
        public static void CreateAskRestorePointsAtFirstInstallMessage()
        {
            Engine.Instance.MessageCenter.AddMessage(new ApplicationMessage(
                                                         MessageLogicType.AskRestorePointsAtFirstInstall,
                                                         I18N.ASK_RESTORE_POINTS_AT_FIRST_LAUNCH,
                                                         negativeText: I18N.CANCEL,
                                                         positiveText: I18N.RESTORE_POINTS,
                                                         positiveButtonCallback: LpBackend.Instance.
                                                             OnClickedRecoverAccountOnInfoScreen,
                                                         negativeButtonCallback: Engine.ContinueLoadingCompletedMethod));
        }
    }
}
