/*
 * Maps a get-partner-info answer to a PartnerInfo built from the partner child and the root's
 * question children.
 */
using System.Xml.Linq;
using BackendLibrary.Backend.ModelFolder;
using BackendLibrary.Backend.Network.Responses;

namespace BackendLibrary.Backend.Network.ResponseParsers
{
	/// <summary>
	/// Reads a "get-partner-info" answer.
	/// </summary>
	public class GetPartnerInfoResponseParser : ResponseParser
	{
		public GetPartnerInfoResponseParser(string xml)
			: base(xml)
		{
		}

		protected override Response Read(XElement root)
		{
			// Without a partner child, PartnerInfo is still created with null strings. Questions
			// come from the root, not from the partner element.
			var partner = root.Element("partner");
			return new GetPartnerInfoResponse
			{
				PartnerInfo = new PartnerInfo
				{
					Name = partner?.Str("name"),
					Currency = partner?.Str("currency"),
					TechSupportPhone = partner?.Str("techsupport-phone"),
					MarketUrl = partner?.Str("market-url"),
					Questions = root.Questions("question")
				}
			};
		}
	}
}
