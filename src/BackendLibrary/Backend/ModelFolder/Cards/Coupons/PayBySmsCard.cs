namespace BackendLibrary.Backend.ModelFolder.Cards.Coupons
{
	/// <summary>A donation card paid by an SMS to SmsNumber.</summary>
	public class PayBySmsCard : Card
	{
		public string SmsNumber { get; set; }
		public string SmsPaymentDetails { get; set; }
		public string PaymentButtonText { get; set; }
	}
}
