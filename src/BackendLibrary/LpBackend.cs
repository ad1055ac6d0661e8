using System;
using System.Globalization;
using System.Linq;
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Backend.ModelFolder;
using BackendLibrary.Backend.ModelFolder.Cards;
using BackendLibrary.Backend.ModelFolder.Cards.Coupons;
using BackendLibrary.Backend.ModelFolder.Cards.LoyaltyCards;
using BackendLibrary.Backend.ModelFolder.Questions;
using BackendLibrary.Backend.TasksFolder;
using BackendLibrary.Backend.Utils.Messages;
using BackendLibrary.FrontendInterface;
using BackendLibrary.LogFolder;
using BackendLibrary.PlatformConfiguration;
using BackendLibrary.SocialNetworks;
using BackendLibrary.Utils.i18n;

namespace BackendLibrary
{
	/// <summary>
	/// The backend as the frontend sees it: start and stop, lookups, and the handlers of the
	/// buttons and screens.
	/// </summary>
	public class LpBackend
	{
		private static readonly NumberFormatInfo CommaDecimalMark = new NumberFormatInfo { NumberDecimalSeparator = "," };
		private static long _lastPendingId;

		private LpBackend(IPlatformConfiguration platformConfiguration, IFrontend frontend)
		{
			PlatformConfiguration = platformConfiguration;
			Frontend = frontend;
		}

		public static LpBackend Instance { get; private set; }

		public IFrontend Frontend { get; }

		public IPlatformConfiguration PlatformConfiguration { get; }

		public int PartnerId => PlatformConfiguration.PartnerId;

		public string TechSupportPhoneToCall => Engine.Instance.Model.PartnerInfo?.TechSupportPhone ?? "";

		public string CurrencyString => Engine.Instance.Model.PartnerInfo?.Currency ?? "";

		public static void Initialize(IPlatformConfiguration platformConfiguration, IFrontend frontend)
		{
			Instance = new LpBackend(platformConfiguration, frontend);
		}

		public static bool IsEngineRunning()
		{
			return Engine.Instance.IsRunning;
		}

		public bool IsBlackBerry()
		{
			return string.Equals(PlatformConfiguration.AndroidManufacturer, "BlackBerry", StringComparison.OrdinalIgnoreCase);
		}

		public bool IsFeatureActive(string featureName)
		{
			return Engine.Instance.Model.IsFeatureActive(featureName);
		}

		public bool IsLoggedIn(SocialNetworkType networkType)
		{
			Model model = Engine.Instance.Model;
			SocialAccount account = networkType == SocialNetworkType.Vkontakte ? model.VkontakteAccount
				: networkType == SocialNetworkType.Facebook ? model.FacebookAccount : model.TwitterAccount;
			return !string.IsNullOrEmpty(account?.Id);
		}

		public Card GetCard(int cardId)
		{
			lock (Model.Lock)
			{
				return Engine.Instance.Model.GetCard(cardId);
			}
		}

		public Message GetMessageById(long messageId)
		{
			return Engine.Instance.MessageCenter.GetMessageById(messageId);
		}

		public void OnMessageStartShowing(long messageId)
		{
			Engine.Instance.MessageCenter.OnMessageStartShowing(messageId);
		}

		public void OnMessageEndShowing(long messageId)
		{
			Engine.Instance.MessageCenter.OnMessageEndShowing(messageId);
		}

		public void OpenUrl(string url, bool openInFullBrowser)
		{
			Frontend.OpenUrl(url, openInFullBrowser);
		}

		public void MakeCallToTechsupport()
		{
			Frontend.MakeCall(TechSupportPhoneToCall);
		}

		public void OnApplicationStarted()
		{
			Engine.Instance.Start();
		}

		/// <summary>
		/// Saves a loaded model and stops the engine.
		/// </summary>
		public void OnApplicationClosed()
		{
			Engine.Instance.Stop(true);
		}

		public void OnPartnerInfoChanged()
		{
			Frontend.UpdateMainScreen();
		}

		/// <summary>
		/// Agree opens the store page; Agree and NeverAsk stop the question, Late leaves it for a
		/// later sync.
		/// </summary>
		public void OnAskToRateAppOnMarketMessageboxButtonPressed(RateAppOnMarketAnswerType answer)
		{
			Engine.Instance.Model.AskToLeaveMarketFeedback = false;
			if (answer == RateAppOnMarketAnswerType.Late)
			{
				return;
			}
			PersistenceFields fields = Engine.Instance.PersistenceFields;
			fields.NeverAskToRateApp = true;
			fields.Save();
			string marketUrl = Engine.Instance.Model.PartnerInfo?.MarketUrl;
			if (answer == RateAppOnMarketAnswerType.Agree && !string.IsNullOrEmpty(marketUrl))
			{
				Frontend.OpenUrl(marketUrl, true);
			}
		}

		public void OnClickedEnterPromoCodeButtonOnAskPromoCodeMessage()
		{
			ApplicationMessage.CreateEnterPromoCodeMessage(Engine.Instance.Model.TextToEnterPromoCode ?? I18N.ENTER_PROMO_CODE,
			                                               I18N.OK, I18N.CANCEL);
		}

		/// <summary>
		/// A number goes into the model and is checked (either answer ends on the main screen; on a
		/// failure the next sync sends it); any other text is a wrong code.
		/// </summary>
		public void OnClickedOkButtonOnPromoCodeEnteringMessagebox(string promoCode)
		{
			if (!int.TryParse(promoCode?.Trim(), NumberStyles.None, CultureInfo.InvariantCulture, out int code) || code <= 0)
			{
				ApplicationMessage.CreateWrongPromoCodeMessage();
				return;
			}
			lock (Model.Lock)
			{
				Engine.Instance.Model.EnterPromoCode(code);
			}
			Engine.ScheduleSaveModelImmediately();
			Action checkedCode = () =>
			{
				lock (Model.Lock)
				{
					Engine.Instance.Model.ClearPromoCode();
				}
				Engine.ScheduleSaveModelImmediately();
				EngineUtils.NavigateFromLoadingScreen();
			};
			Engine.ScheduleTask(new CheckPromoCodeTask(false, checkedCode, checkedCode, EngineUtils.NavigateFromLoadingScreen));
		}

		public void OnClickedCancelButtonOnAnyPromoCodeEnteringMessagebox()
		{
			EngineUtils.NavigateFromLoadingScreen();
		}

		public void OnClickedTryAgainButtonOnWrongPromoCodeMessagebox()
		{
			OnClickedEnterPromoCodeButtonOnAskPromoCodeMessage();
		}

		public void OnClickedSendDonationSms(string text, PayBySmsCard payBySmsCard)
		{
			Frontend.OpenUrl("sms:" + payBySmsCard.SmsNumber + "?body=" + Uri.EscapeDataString(text ?? ""), true);
		}

		/// <summary>
		/// A rating given before Later is kept as feedback too.
		/// </summary>
		public void OnClickedLateButtonOnFeedbackMessage(int rating)
		{
			if (rating > 0)
			{
				AddFeedback("", rating, FeedbackType.Default);
			}
		}

		public void OnClickedSubmitButtonOnFeedbackMessagebox(string feedbackText, int rating, FeedbackType feedbackType)
		{
			AddFeedback(feedbackText ?? "", rating, feedbackType);
		}

		public void OnExitFromPresentValidationScreen(int presentId, bool flag = false)
		{
			Frontend.ShowMainScreen();
		}

		/// <summary>
		/// The present becomes a redeem pending; the server takes the points with the sync.
		/// </summary>
		public void OnClickedProceedButtonOnRedeemMessageBoxOnPresentScreen(int presentId)
		{
			AddPending("redeem", presentId, 0);
		}

		public void OnClickedProceedButtonOnRedeemRemoteMessageBoxOnPresentScreen(int presentId)
		{
			AddPending("redeem", presentId, 0);
			ApplicationMessage.CreateRedeemPresentSuccessMessage();
		}

		/// <summary>
		/// The present waits for the next bonus card validation; the user may take one more.
		/// </summary>
		public void OnClickedProceedButtonOnTeaspoonRedeemMessageBoxOnPresentScreen(int presentId)
		{
			AddTeaspoonPresent(presentId);
		}

		public void OnClickedOkButtonOnTeaspoonRedeemAnotherPresent(int presentId)
		{
			AddTeaspoonPresent(presentId);
		}

		/// <summary>
		/// Offers the presents that wait for validation when teaspoon integration is on.
		/// </summary>
		public void OnBonusCardSumInputScreenOpened()
		{
			Model model = Engine.Instance.Model;
			if (model.IsFeatureActive("teaspoon-integration") && model.BonusCard != null
			    && model.PendingsToValidateWithBonuscard != null && model.PendingsToValidateWithBonuscard.Count > 0)
			{
				ApplicationMessage.CreateTeaspoonApplyYourPresentsMessage();
			}
		}

		/// <summary>
		/// The sum (comma as decimal mark) becomes a pending for the card, saved and synced; the
		/// pay-with-points card asks first. A bonus card sum arms the feedback question.
		/// </summary>
		public void OnClickedNextButtonOnSumInputScreen(string sumText, Card card)
		{
			if (card == null || !decimal.TryParse(sumText, NumberStyles.AllowDecimalPoint, CommaDecimalMark, out decimal sum) || sum <= 0)
			{
				LpLogger.LOG_W("Sum input ignored: '" + sumText + "' for card " + card?.Id);
				return;
			}
			PositiveButtonClick addSum = () =>
			{
				if (card is BonusCard)
				{
					Engine.Instance.Model.NeedToAskFeedbackAfterBonuscardValidation = true;
				}
				AddPending("sum", card.Id, sum);
				Frontend.ShowMainScreen();
			};
			Card payWithPointsCard = Engine.Instance.Model.PayWithPointsCard;
			if (payWithPointsCard != null && payWithPointsCard.Id == card.Id)
			{
				ApplicationMessage.CreateProceedPayWithPointsMessage(card.Title + ": " + sumText + " " + CurrencyString, addSum);
			}
			else
			{
				addSum();
			}
		}

		/// <summary>
		/// The restore-account screen asks for the partner's phone question, else its e-mail one.
		/// </summary>
		public void OnClickedRecoverAccountOnInfoScreen()
		{
			var questions = Engine.Instance.Model.PartnerInfo?.Questions;
			Question question = questions?.FirstOrDefault(q => q.Type == QuestionType.EditPhone)
			                    ?? questions?.FirstOrDefault(q => q.Type == QuestionType.EditEmail);
			if (question == null)
			{
				Frontend.ShowRestoreAccountTechsupportScreen(I18N.MOVE_POINTS_BY_TECHSUPPORT);
				return;
			}
			Frontend.ShowRestoreAccountScreen(question, I18N.RESTORE_POINTS, true);
		}

		/// <summary>
		/// Stores the city; during the first launch the launch goes on, later the data is refreshed.
		/// </summary>
		public void OnSelectedOnSelectCityMessage(int cityId)
		{
			SelectIds(null, cityId);
			Engine.ScheduleTask(InFirstLaunch()
				                    ? new ChangeCityTask(true, Engine.ScheduleFirstLaunchNecessaryTasks)
				                    : new ChangeCityTask(false));
		}

		/// <summary>
		/// Stores the language; during the first launch the launch goes on (city or first-launch
		/// tasks), later texts and the main screen are refreshed.
		/// </summary>
		public void OnSelectedOnSelectLanguageMessage(int languageId)
		{
			SelectIds(languageId, null);
			if (!InFirstLaunch())
			{
				Engine.ScheduleTask(new ChangeLanguageTask(false));
				return;
			}
			Engine.ScheduleTask(new ChangeLanguageTask(true, () =>
			{
				if (Engine.Instance.Model.ShouldAskCity())
				{
					Engine.ScheduleDownloadAvailableCitiesTaskFirstLaunch();
				}
				else
				{
					Engine.ScheduleFirstLaunchNecessaryTasks();
				}
			}));
		}

		/// <summary>
		/// The order went through: the cart is emptied and OK leads to the main screen.
		/// </summary>
		public void OnDeliveryOrderAccepted(string resultText)
		{
			lock (Model.Lock)
			{
				Engine.Instance.Model.Menu?.SetDeliveryCartEmpty();
			}
			Engine.ScheduleSaveModelImmediately();
			ApplicationMessage.CreateOkMessage(MessageLogicType.DeliveryCheckoutResult, resultText, Frontend.ShowMainScreen);
		}

		private static bool InFirstLaunch()
		{
			return Engine.Instance.IsLoading && Engine.Instance.IsFirstLaunch;
		}

		private static void SelectIds(int? languageId, int? cityId)
		{
			Engine engine = Engine.Instance;
			lock (Model.Lock)
			{
				if (languageId.HasValue)
				{
					engine.Model.SelectedLanguageId = languageId.Value;
					engine.PersistenceFields.SelectedLanguageId = languageId.Value;
				}
				if (cityId.HasValue)
				{
					engine.Model.SelectedCityId = cityId.Value;
					engine.PersistenceFields.SelectedCityId = cityId.Value;
				}
			}
			engine.PersistenceFields.Save();
			Engine.ScheduleSaveModelImmediately();
		}

		private static void AddPending(string type, int cardId, decimal sum)
		{
			lock (Model.Lock)
			{
				Engine.Instance.Model.Pendings.Add(NewPending(type, cardId, sum));
			}
			Engine.ScheduleSaveModelImmediately();
			Engine.ScheduleSync();
		}

		private static void AddTeaspoonPresent(int presentId)
		{
			lock (Model.Lock)
			{
				Model model = Engine.Instance.Model;
				if (model.PendingsToValidateWithBonuscard.Count == 0)
				{
					model.PendingsToValidateWithBonuscardCreationTimestamp = EngineUtils.CurrentTimestampMilis;
				}
				model.PendingsToValidateWithBonuscard.Add(NewPending("redeem", presentId, 0));
			}
			Engine.ScheduleSaveModelImmediately();
			if (Engine.Instance.Model.GetCard(presentId) is Present present)
			{
				ApplicationMessage.CreateRedeemAnotherOnePresentTeaspoonMessage(present);
			}
		}

		/// <summary>
		/// A pending with a new id (the time in ms, kept unique); called under Model.Lock.
		/// </summary>
		private static Pending NewPending(string type, int cardId, decimal sum)
		{
			long now = EngineUtils.CurrentTimestampMilis;
			_lastPendingId = Math.Max(now, _lastPendingId + 1);
			return new Pending { Id = _lastPendingId, Type = type, CardId = cardId, Sum = sum, Timestamp = now };
		}

		private static void AddFeedback(string text, int rating, FeedbackType type)
		{
			lock (Model.Lock)
			{
				Engine.Instance.Model.FeedbackRecords.Add(new FeedbackRecord
				{
					Text = text,
					Rating = rating,
					Type = type,
					Timestamp = EngineUtils.CurrentTimestampMilis
				});
			}
			Engine.ScheduleSaveModelImmediately();
			Engine.ScheduleSync();
		}
	}
}
