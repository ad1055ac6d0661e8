namespace BackendLibrary.Backend.Network.Responses
{
	/// <summary>
	/// A personal token and the URL that already carries it.
	/// </summary>
	public class GetPersonalUrlTokenResponse : Response
	{
		public string Token { get; set; }
		public string Url { get; set; }
	}
}
