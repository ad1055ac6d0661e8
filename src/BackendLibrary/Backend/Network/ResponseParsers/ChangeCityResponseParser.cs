using System.Xml.Linq;
using BackendLibrary.Backend.Network.Responses;

namespace BackendLibrary.Backend.Network.ResponseParsers
{
	/// <summary>
	/// Reads a "change-city" answer, which carries no data.
	/// </summary>
	public class ChangeCityResponseParser(string xml) : ResponseParser(xml)
	{
		protected override Response Read(XElement root) => new ChangeCityResponse();
	}
}
