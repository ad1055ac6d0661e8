using System.Xml.Linq;

namespace BackendLibrary.Backend.Network.Requests
{
	/// <summary>
	/// Asks the server to send a confirmation SMS to the phone.
	/// </summary>
	public class PhoneConfirmationSmsCodeRequest : Request
	{
		private readonly string _phone;

		public PhoneConfirmationSmsCodeRequest(string phone)
			: base("request-phone-confirmation-sms-code")
		{
			_phone = phone;
		}

		protected override XElement Build() => With(base.Build(), Attr("phone", _phone));
	}
}
