/*
 * Maps the root of a submit-form answer to a response with a success flag and text.
 */
using System.Xml.Linq;
using BackendLibrary.Backend.Network.Responses;

namespace BackendLibrary.Backend.Network.ResponseParsers
{
	/// <summary>
	/// Reads a "submit-form" answer.
	/// </summary>
	public class SubmitFormResponseParser : ResponseParser
	{
		public SubmitFormResponseParser(string xml)
			: base(xml)
		{
		}

		/// <summary>
		/// A missing success attribute reads as false.
		/// </summary>
		protected override Response Read(XElement root) => new SubmitFormResponse
		{
			Success = root.Bool("success"),
			ResultText = root.Str("text")
		};
	}
}
