using System.Xml.Linq;

namespace BackendLibrary.Backend.Network.Requests
{
	/// <summary>
	/// Tells the server the language selected in the model.
	/// </summary>
	public class ChangeLanguageRequest : Request
	{
		public ChangeLanguageRequest()
			: base(GetMethodName())
		{
		}

		public static string GetMethodName() => "change-language";

		protected override XElement Build() => With(base.Build(), Attr("language-id", Model.SelectedLanguageId));
	}
}
