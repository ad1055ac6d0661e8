using System.Xml.Linq;

namespace BackendLibrary.Backend.Network.Requests
{
	/// <summary>
	/// Asks for a personal token (and URL) of the given type, e.g. "client-account".
	/// </summary>
	public class GetPersonalUrlTokenRequest : Request
	{
		private readonly string _tokenType;

		public GetPersonalUrlTokenRequest(string tokenType)
			: base("get-personal-url-token")
		{
			_tokenType = tokenType;
		}

		protected override XElement Build() => With(base.Build(), Attr("token-type", _tokenType));
	}
}
