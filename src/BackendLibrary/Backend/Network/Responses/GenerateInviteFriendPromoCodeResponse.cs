namespace BackendLibrary.Backend.Network.Responses
{
	/// <summary>
	/// A new invite-a-friend promo code and its expiry (Unix ms).
	/// </summary>
	public class GenerateInviteFriendPromoCodeResponse : Response
	{
		public string Code { get; set; }
		public long ExpirationTimestamp { get; set; }
	}
}
