/*
 * Maps the root of a get-cities answer to the prompt text and a list of cities.
 */
using System.Linq;
using System.Xml.Linq;
using BackendLibrary.Backend.ModelFolder;
using BackendLibrary.Backend.Network.Responses;

namespace BackendLibrary.Backend.Network.ResponseParsers
{
	/// <summary>
	/// Reads a "get-cities" answer.
	/// </summary>
	public class GetCitiesResponseParser : ResponseParser
	{
		public GetCitiesResponseParser(string xml)
			: base(xml)
		{
		}

		protected override Response Read(XElement root) => new GetCitiesResponse
		{
			TextToAskCity = root.Str("text"),
			Cities = root.Elements("city").Select(c => new City { Id = c.Int("id"), Name = c.Str("name") }).ToList()
		};
	}
}
