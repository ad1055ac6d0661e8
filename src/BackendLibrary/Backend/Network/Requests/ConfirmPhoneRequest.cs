using System.Xml.Linq;

namespace BackendLibrary.Backend.Network.Requests
{
	/// <summary>
	/// Sends the SMS code that confirms the user's phone.
	/// </summary>
	public class ConfirmPhoneRequest(string code) : Request("confirm-phone")
	{
		protected override XElement Build() => With(base.Build(), Attr("code", code));
	}
}
