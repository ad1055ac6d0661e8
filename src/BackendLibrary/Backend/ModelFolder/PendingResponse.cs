namespace BackendLibrary.Backend.ModelFolder
{
	/// <summary>The server's answer to one sent pending; its pending is then dropped from the model.</summary>
	public class PendingResponse
	{
		public long PendingId { get; set; }
		public string Status { get; set; }
	}
}
