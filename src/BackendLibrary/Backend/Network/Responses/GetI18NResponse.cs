using BackendLibrary.TextsFolder;

namespace BackendLibrary.Backend.Network.Responses
{
	/// <summary>
	/// The interface texts of one language.
	/// </summary>
	public class GetI18NResponse : Response
	{
		public ServerTexts ServerTexts { get; set; }
	}
}
