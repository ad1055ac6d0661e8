namespace BackendLibrary.Backend.Network.Responses
{
	/// <summary>
	/// The server accepted the language change.
	/// </summary>
	public class ChangeLanguageResponse : Response;
}
