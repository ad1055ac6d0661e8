namespace BackendLibrary.Backend.Utils.Messages
{
	/// <summary>
	/// The frontend's view of a message.
	/// </summary>
	public interface IFrontendMessage
	{
		void ShowMessage();
	}
}
