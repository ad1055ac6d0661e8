using System.Xml.Linq;

namespace BackendLibrary.Backend.Network.Requests
{
	/// <summary>
	/// Asks for a personal token (and URL) of the given type, e.g. "client-account".
	/// </summary>
	public class GetPersonalUrlTokenRequest(string tokenType) : Request("get-personal-url-token")
	{
		protected override XElement Build() => With(base.Build(), Attr("token-type", tokenType));
	}
}
