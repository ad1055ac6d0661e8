namespace BackendLibrary.Backend.Network.Requests
{
	/// <summary>
	/// Asks for a new invite-a-friend promo code.
	/// </summary>
	public class GenerateInviteFriendPromoCodeRequest : Request
	{
		public GenerateInviteFriendPromoCodeRequest()
			: base(GetMethodName())
		{
		}

		public static string GetMethodName() => "generate-invite-friend-promo-code";
	}
}
