namespace BackendLibrary.Backend.Network.Responses
{
	/// <summary>
	/// Answer to register: the client's ids and the server's language and city settings.
	/// </summary>
	public class RegisterResponse : Response
	{
		public bool Accepted { get; set; }
		public string RejectedReason { get; set; }
		public string ClientId { get; set; }
		public long PublicId { get; set; }
		public long CurrentServerTimestamp { get; set; }
		public bool FirstInstall { get; set; }
		public long FirstInstallTimestamp { get; set; }
		public string DeviceIdKeychain { get; set; }
		public bool MultiLanguage { get; set; }
		public int SelectedLanguageId { get; set; }
		public bool MultiCity { get; set; }
		public int SelectedCityId { get; set; }
	}
}
