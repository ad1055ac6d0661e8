/*
 * Maps the root of a get-personal-url-token answer to a response with the token and url
 * attributes.
 */
using System.Xml.Linq;
using BackendLibrary.Backend.Network.Responses;

namespace BackendLibrary.Backend.Network.ResponseParsers
{
	/// <summary>
	/// Reads a "get-personal-url-token" answer.
	/// </summary>
	public class GetPersonalUrlTokenResponseParser : ResponseParser
	{
		public GetPersonalUrlTokenResponseParser(string xml)
			: base(xml)
		{
		}

		/// <summary>
		/// Each value is the attribute's raw text, or null when absent.
		/// </summary>
		protected override Response Read(XElement root) => new GetPersonalUrlTokenResponse
		{
			Token = root.Str("token"),
			Url = root.Str("url")
		};
	}
}
