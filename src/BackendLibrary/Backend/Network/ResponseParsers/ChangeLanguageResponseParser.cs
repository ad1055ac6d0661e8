using System.Xml.Linq;
using BackendLibrary.Backend.Network.Responses;

namespace BackendLibrary.Backend.Network.ResponseParsers
{
	/// <summary>
	/// Reads a "change-language" answer, which carries no data.
	/// </summary>
	public class ChangeLanguageResponseParser : ResponseParser
	{
		public ChangeLanguageResponseParser(string xml)
			: base(xml)
		{
		}

		protected override Response Read(XElement root) => new ChangeLanguageResponse();
	}
}
