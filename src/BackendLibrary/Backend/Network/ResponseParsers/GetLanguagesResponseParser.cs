/*
 * Maps the root of a get-languages answer to the prompt text and a list of languages.
 */
using System.Linq;
using System.Xml.Linq;
using BackendLibrary.Backend.ModelFolder;
using BackendLibrary.Backend.Network.Responses;

namespace BackendLibrary.Backend.Network.ResponseParsers
{
	/// <summary>
	/// Reads a "get-languages" answer.
	/// </summary>
	public class GetLanguagesResponseParser : ResponseParser
	{
		public GetLanguagesResponseParser(string xml)
			: base(xml)
		{
		}

		protected override Response Read(XElement root) => new GetLanguagesResponse
		{
			TextToAskLanguage = root.Str("text"),
			Languages = root.Elements("language").Select(l => new Language { Id = l.Int("id"), Name = l.Str("name") }).ToList()
		};
	}
}
