using System.Xml.Linq;

namespace BackendLibrary.Backend.Network.Requests
{
	/// <summary>
	/// Asks to move the points of an earlier account found by email, phone or social account ids.
	/// </summary>
	public class RestoreAccountRequest(string email, string phone) : Request("restore-account")
	{
		protected override XElement Build() => With(base.Build(),
			Attr("email", email),
			Attr("phone", phone),
			Attr("vk", Model.VkontakteAccount?.Id),
			Attr("fb", Model.FacebookAccount?.Id),
			Attr("tw", Model.TwitterAccount?.Id));
	}
}
