/*
 * Lists what a message is for. MessageDialog reads it to add controls: rating stars and a text
 * field for LeaveFeedbackAfterBonusCardValidation, and a text field for EnterPromoCode and
 * SmsDonation.
 */
namespace BackendLibrary.Backend.Utils.Messages
{
	/// <summary>
	/// What a message is for; the frontend picks its view by it, the server names it in sync.
	/// </summary>
	public enum MessageLogicType
	{
		/// <summary>
		/// Members are numbered from 0 in declaration order, so inserting or moving one renumbers
		/// every member after it.
		/// </summary>
		ServerText,
		ServerTextWithCard,
		AllValidationCodesFailedUp,
		FirstLaunchFailedUp,
		AskPromoCode,
		NativeAppAndroid,
		AskToRateApplicationOnMarket,
		FirstLaunchNoInternet,
		NoInternetCommonLaunch,
		ServiceUnavailableFirstLaunch,
		ServiceUnavaliableCommonLaunch,
		CafeWiFiInternetAtFirstLaunch,
		CafeWiFiInternetNotAtFirstLaunch,
		CheckConnectionSettingsAtFirstLaunch,
		EnterPromoCode,
		SmsDonation,
		LeaveFeedbackAfterBonusCardValidation,
		LeavingDialogFromPresentValidationScreen,
		DeviceLowSpace,
		CallToTechSupport,
		PleaseRestartApp,
		PayWithPoints,
		RedeemPresent,
		TeaspoonRedeemPresent,
		TeaspoonRedeemPresentOneMore,
		RedeemPresentSuccess,
		RedeemRemotePresent,
		SelectCity,
		SelectLanguage,
		WrongPromoCode,
		ForceUpdate,
		PoliteUpdate,
		DeliveryOption,
		ConfirmOrderDelivery,
		TeaspoonApplyYourPresents,
		PhoneConfirmationCommon,
		PhoneConfirmationPhoneExists,
		WrongPhoneConfirmationSmsCode,
		AskRestorePointsAtFirstInstall,
		CHECK_PROMO_CODE_RESULT,
		SorryFunctionUnvailable,
		RestoreAccountAccepted,
		DeliveryCheckoutResult,
		SubmitFormResult
	}
}
