/*
 * Maps the root of a restore-account answer to a response with a success flag and text.
 */
using System.Xml.Linq;
using BackendLibrary.Backend.Network.Responses;

namespace BackendLibrary.Backend.Network.ResponseParsers
{
	/// <summary>
	/// Reads a "restore-account" answer.
	/// </summary>
	public class RestorePointsResponseParser : ResponseParser
	{
		public RestorePointsResponseParser(string xml)
			: base(xml)
		{
		}

		/// <summary>
		/// A missing success attribute reads as false.
		/// </summary>
		protected override Response Read(XElement root) => new RestorePointsResponse
		{
			Success = root.Bool("success"),
			ResultText = root.Str("text")
		};
	}
}
