/*
 * Maps the root of an add-delivery-order answer to an AddDeliveryOrderResponse.
 */
using System.Xml.Linq;
using BackendLibrary.Backend.Network.Responses;

namespace BackendLibrary.Backend.Network.ResponseParsers
{
	/// <summary>
	/// Reads an "add-delivery-order" answer.
	/// </summary>
	public class AddDeliveryOrderResponseParser : ResponseParser
	{
		public AddDeliveryOrderResponseParser(string xml)
			: base(xml)
		{
		}

		/// <summary>
		/// A missing accepted attribute reads as false, and a missing text as null.
		/// </summary>
		protected override Response Read(XElement root) => new AddDeliveryOrderResponse
		{
			Accepted = root.Bool("accepted"),
			ResultText = root.Str("text")
		};
	}
}
