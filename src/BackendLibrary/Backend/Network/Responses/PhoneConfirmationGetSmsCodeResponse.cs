namespace BackendLibrary.Backend.Network.Responses
{
	/// <summary>
	/// Answer to request-phone-confirmation-sms-code: "accepted", "use-techsupport" or "phone-exists".
	/// </summary>
	public class PhoneConfirmationGetSmsCodeResponse : Response
	{
		public string ConfirmationStatus { get; set; }
	}
}
