using System.Xml.Linq;

namespace BackendLibrary.Backend.Network.Requests
{
	/// <summary>
	/// Sends the SMS code that confirms the user's phone.
	/// </summary>
	public class ConfirmPhoneRequest : Request
	{
		private readonly string _code;

		public ConfirmPhoneRequest(string code)
			: base("confirm-phone")
		{
			_code = code;
		}

		protected override XElement Build() => With(base.Build(), Attr("code", _code));
	}
}
