using System.Linq;
using System.Xml.Linq;
using BackendLibrary.Backend.Network.Responses;
using BackendLibrary.TextsFolder;

namespace BackendLibrary.Backend.Network.ResponseParsers
{
	/// <summary>
	/// Reads a "get-i18n" answer: the texts of one language and their version.
	/// </summary>
	public class GetI18NResponseParser : ResponseParser
	{
		public GetI18NResponseParser(string xml)
			: base(xml)
		{
		}

		protected override Response Read(XElement root) => new GetI18NResponse
		{
			ServerTexts = new ServerTexts
			{
				Version = root.Long("version"),
				LanguageId = root.Int("language-id"),
				Texts = root.Elements("text").ToDictionary(t => t.Str("key"), t => t.Value)
			}
		};
	}
}
