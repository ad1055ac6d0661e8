/*
 * Maps the root of a generate-invite-friend-promo-code answer to a response with the code and its
 * expiry.
 */
using System.Xml.Linq;
using BackendLibrary.Backend.Network.Responses;

namespace BackendLibrary.Backend.Network.ResponseParsers
{
	/// <summary>
	/// Reads a "generate-invite-friend-promo-code" answer.
	/// </summary>
	public class GenerateInviteFriendPromoCodeResponseParser : ResponseParser
	{
		public GenerateInviteFriendPromoCodeResponseParser(string xml)
			: base(xml)
		{
		}

		protected override Response Read(XElement root) => new GenerateInviteFriendPromoCodeResponse
		{
			Code = root.Str("code"),
			ExpirationTimestamp = root.Long("expires")
		};
	}
}
