using System.Xml.Linq;
using BackendLibrary.Backend.Network.Responses;
using BackendLibrary.LogFolder;

namespace BackendLibrary.Backend.Network.ResponseParsers
{
	/// <summary>
	/// Reads a "log" answer; a refusal is only logged locally.
	/// </summary>
	public class LogResponseParser : ResponseParser
	{
		public LogResponseParser(string xml)
			: base(xml)
		{
		}

		protected override Response Read(XElement root)
		{
			if (!root.Bool("accepted"))
			{
				LpLogger.LOG_W("Server did not accept the logs");
			}
			return new Response();
		}
	}
}
