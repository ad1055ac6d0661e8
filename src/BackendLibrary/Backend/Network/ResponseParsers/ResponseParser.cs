using System.Xml.Linq;
using BackendLibrary.Backend.Network.Responses;

namespace BackendLibrary.Backend.Network.ResponseParsers
{
	/// <summary>
	/// Base of the response parsers: loads the XML and hands its root element to the subclass.
	/// </summary>
	public abstract class ResponseParser
	{
		private readonly string _xml;

		protected ResponseParser(string xml)
		{
			_xml = xml;
		}

		public Response Parse() => Read(XDocument.Parse(_xml).Root);

		protected abstract Response Read(XElement root);
	}
}
