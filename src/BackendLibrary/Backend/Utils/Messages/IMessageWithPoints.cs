namespace BackendLibrary.Backend.Utils.Messages
{
	/// <summary>
	/// The view of a server message that credits points.
	/// </summary>
	public interface IMessageWithPoints : IFrontendMessage
	{
	}
}
