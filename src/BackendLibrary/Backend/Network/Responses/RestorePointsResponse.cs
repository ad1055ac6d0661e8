namespace BackendLibrary.Backend.Network.Responses
{
	/// <summary>
	/// Answer to restore-account.
	/// </summary>
	public class RestorePointsResponse : Response
	{
		public bool Success { get; set; }
		public string ResultText { get; set; }
	}
}
