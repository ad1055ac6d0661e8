namespace BackendLibrary.LogFolder
{
	/// <summary>
	/// One log line as it is kept and sent to the server.
	/// </summary>
	public class LogItem
	{
		public string ClientId { get; set; }

		/// <summary>
		/// Unix time in ms.
		/// </summary>
		public long Timestamp { get; set; }

		public LogLevel Level { get; set; }

		public string Text { get; set; }
	}
}
