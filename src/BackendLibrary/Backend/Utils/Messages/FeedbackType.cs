namespace BackendLibrary.Backend.Utils.Messages
{
	/// <summary>
	/// Where a feedback record comes from.
	/// </summary>
	public enum FeedbackType
	{
		Default
	}
}
