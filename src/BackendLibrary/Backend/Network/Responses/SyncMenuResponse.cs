using BackendLibrary.Backend.ModelFolder;

namespace BackendLibrary.Backend.Network.Responses
{
	/// <summary>
	/// The delivery menu (with an empty cart).
	/// </summary>
	public class SyncMenuResponse : Response
	{
		public Menu Menu { get; set; }
	}
}
