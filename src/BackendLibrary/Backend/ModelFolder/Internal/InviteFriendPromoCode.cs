namespace BackendLibrary.Backend.ModelFolder.Internal
{
	/// <summary>The user's code for inviting friends, valid until ExpirationTimestamp (Unix ms).</summary>
	public class InviteFriendPromoCode
	{
		public string Code { get; set; }
		public long ExpirationTimestamp { get; set; }

		public InviteFriendPromoCode()
		{
		}

		public InviteFriendPromoCode(string code, long expirationTimestamp)
		{
			Code = code;
			ExpirationTimestamp = expirationTimestamp;
		}
	}
}
