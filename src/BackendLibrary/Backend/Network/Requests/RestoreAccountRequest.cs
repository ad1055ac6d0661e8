using System.Xml.Linq;

namespace BackendLibrary.Backend.Network.Requests
{
	/// <summary>
	/// Asks to move the points of an earlier account found by email, phone or social account ids.
	/// </summary>
	public class RestoreAccountRequest : Request
	{
		private readonly string _email;
		private readonly string _phone;

		public RestoreAccountRequest(string email, string phone)
			: base("restore-account")
		{
			_email = email;
			_phone = phone;
		}

		protected override XElement Build() => With(base.Build(),
			Attr("email", _email),
			Attr("phone", _phone),
			Attr("vk", Model.VkontakteAccount?.Id),
			Attr("fb", Model.FacebookAccount?.Id),
			Attr("tw", Model.TwitterAccount?.Id));
	}
}
