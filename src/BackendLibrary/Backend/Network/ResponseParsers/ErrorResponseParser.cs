using System.Xml.Linq;
using BackendLibrary.Backend.Network.Responses;
using BackendLibrary.LogFolder;

namespace BackendLibrary.Backend.Network.ResponseParsers
{
	/// <summary>
	/// Reads an "error" answer: logs the server's text and returns a plain Response.
	/// </summary>
	public class ErrorResponseParser : ResponseParser
	{
		public ErrorResponseParser(string xml)
			: base(xml)
		{
		}

		protected override Response Read(XElement root)
		{
			LpLogger.LOG_E("Error response from server: " + root.Str("text"));
			return new Response();
		}
	}
}
