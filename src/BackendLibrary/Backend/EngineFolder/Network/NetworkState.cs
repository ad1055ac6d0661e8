namespace BackendLibrary.Backend.EngineFolder.Network
{
	/// <summary>
	/// Whether the last request reached the server.
	/// </summary>
	public enum NetworkState
	{
		NormalConnection,
		NoInternetConnection
	}
}
