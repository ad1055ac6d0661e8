/*
 * Maps the root of a request-phone-confirmation-sms-code answer to a response carrying the status.
 */
using System.Xml.Linq;
using BackendLibrary.Backend.Network.Responses;

namespace BackendLibrary.Backend.Network.ResponseParsers
{
	/// <summary>
	/// Reads a "request-phone-confirmation-sms-code" answer.
	/// </summary>
	public class PhoneConfirmationGetSmsCodeResponseParser : ResponseParser
	{
		public PhoneConfirmationGetSmsCodeResponseParser(string xml)
			: base(xml)
		{
		}

		/// <summary>
		/// The status stays a raw string, or null when absent.
		/// </summary>
		protected override Response Read(XElement root) => new PhoneConfirmationGetSmsCodeResponse { ConfirmationStatus = root.Str("status") };
	}
}
