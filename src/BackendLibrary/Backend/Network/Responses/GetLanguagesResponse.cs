using System.Collections.Generic;
using BackendLibrary.Backend.ModelFolder;

namespace BackendLibrary.Backend.Network.Responses
{
	/// <summary>
	/// The partner's languages and the text that asks the user to choose one.
	/// </summary>
	public class GetLanguagesResponse : Response
	{
		public List<Language> Languages { get; set; }
		public string TextToAskLanguage { get; set; }
	}
}
