using BackendLibrary.Backend.ModelFolder;

namespace BackendLibrary.Backend.Network.Responses
{
	/// <summary>
	/// Answer to check-promo-code; Result is "accepted", "retry" or "rejected".
	/// </summary>
	public class CheckPromoCodeResponse : Response
	{
		public string Result { get; set; }
		public string ResultText { get; set; }
		public PhoneConfirmation PhoneConfirmation { get; set; }
	}
}
