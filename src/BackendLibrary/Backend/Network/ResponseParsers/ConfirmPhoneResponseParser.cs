/*
 * Maps the root of a confirm-phone answer to a ConfirmPhoneResponse.
 */
using System.Xml.Linq;
using BackendLibrary.Backend.Network.Responses;

namespace BackendLibrary.Backend.Network.ResponseParsers
{
	/// <summary>
	/// Reads a "confirm-phone" answer.
	/// </summary>
	public class ConfirmPhoneResponseParser : ResponseParser
	{
		public ConfirmPhoneResponseParser(string xml)
			: base(xml)
		{
		}

		/// <summary>
		/// The status is kept as the raw string, or null when absent.
		/// </summary>
		protected override Response Read(XElement root) => new ConfirmPhoneResponse { ConfirmationStatus = root.Str("status") };
	}
}
