using BackendLibrary.Backend.Utils.Messages;

namespace BackendLibrary.Backend.ModelFolder
{
	/// <summary>Feedback the user left, kept in the model until sync sends it.</summary>
	public class FeedbackRecord
	{
		public string Text { get; set; }
		public int Rating { get; set; }
		public FeedbackType Type { get; set; }
		public long Timestamp { get; set; }
	}
}
