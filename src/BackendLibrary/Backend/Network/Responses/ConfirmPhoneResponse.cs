namespace BackendLibrary.Backend.Network.Responses
{
	/// <summary>
	/// Answer to confirm-phone: "accepted", "use-techsupport" or "rejected".
	/// </summary>
	public class ConfirmPhoneResponse : Response
	{
		public string ConfirmationStatus { get; set; }
	}
}
