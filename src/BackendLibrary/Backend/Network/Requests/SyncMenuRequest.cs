namespace BackendLibrary.Backend.Network.Requests
{
	/// <summary>
	/// Asks for the delivery menu.
	/// </summary>
	public class SyncMenuRequest : Request
	{
		public SyncMenuRequest()
			: base(GetMethodName())
		{
		}

		public static string GetMethodName() => "sync-menu";
	}
}
