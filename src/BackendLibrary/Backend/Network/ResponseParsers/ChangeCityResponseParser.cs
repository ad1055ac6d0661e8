using System.Xml.Linq;
using BackendLibrary.Backend.Network.Responses;

namespace BackendLibrary.Backend.Network.ResponseParsers
{
	/// <summary>
	/// Reads a "change-city" answer, which carries no data.
	/// </summary>
	public class ChangeCityResponseParser : ResponseParser
	{
		public ChangeCityResponseParser(string xml)
			: base(xml)
		{
		}

		protected override Response Read(XElement root) => new ChangeCityResponse();
	}
}
