namespace BackendLibrary.LogFolder
{
	/// <summary>
	/// Log severity; the server sets from which level logs are kept for it.
	/// </summary>
	public enum LogLevel
	{
		Debug = 0,
		Info = 1,
		Warning = 2,
		Error = 3
	}
}
