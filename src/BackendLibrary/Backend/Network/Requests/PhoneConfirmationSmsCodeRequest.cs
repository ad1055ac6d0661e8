using System.Xml.Linq;

namespace BackendLibrary.Backend.Network.Requests
{
	/// <summary>
	/// Asks the server to send a confirmation SMS to the phone.
	/// </summary>
	public class PhoneConfirmationSmsCodeRequest(string phone) : Request("request-phone-confirmation-sms-code")
	{
		protected override XElement Build() => With(base.Build(), Attr("phone", phone));
	}
}
