/*
 * Maps the root of a get-best2pay-token answer to a GetBest2PayTokenResponse.
 */
using System.Xml.Linq;
using BackendLibrary.Backend.Network.Responses;

namespace BackendLibrary.Backend.Network.ResponseParsers
{
	/// <summary>
	/// Reads a "get-best2pay-token" answer.
	/// </summary>
	public class GetBest2PayTokenResponseParser : ResponseParser
	{
		public GetBest2PayTokenResponseParser(string xml)
			: base(xml)
		{
		}

		/// <summary>
		/// Token is the attribute's raw text, or null when absent.
		/// </summary>
		protected override Response Read(XElement root) => new GetBest2PayTokenResponse { Token = root.Str("token") };
	}
}
