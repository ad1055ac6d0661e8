/*
 * Maps the root of a check-promo-code answer to a CheckPromoCodeResponse.
 */
using System.Xml.Linq;
using BackendLibrary.Backend.Network.Responses;

namespace BackendLibrary.Backend.Network.ResponseParsers
{
	/// <summary>
	/// Reads a "check-promo-code" answer.
	/// </summary>
	public class CheckPromoCodeResponseParser : ResponseParser
	{
		public CheckPromoCodeResponseParser(string xml)
			: base(xml)
		{
		}

		/// <summary>
		/// PhoneConfirmation stays null when the answer has no phone-confirmation child.
		/// </summary>
		protected override Response Read(XElement root) => new CheckPromoCodeResponse
		{
			Result = root.Str("result"),
			ResultText = root.Str("text"),
			PhoneConfirmation = root.Element("phone-confirmation").ToPhoneConfirmation()
		};
	}
}
