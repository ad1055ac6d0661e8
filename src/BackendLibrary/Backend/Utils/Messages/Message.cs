using System.Text.Json.Serialization;
using System.Threading;

namespace BackendLibrary.Backend.Utils.Messages
{
	/// <summary>
	/// A dialog for the user: its text, what it is for and what its buttons do.
	/// </summary>
	public abstract class Message
	{
		private static long _lastApplicationId;

		/// <summary>
		/// For messages that come from the server or the cache; the id is the server's.
		/// </summary>
		protected Message()
		{
		}

		/// <summary>
		/// For messages made by the app; each gets a new negative id.
		/// </summary>
		protected Message(MessageLogicType logicType, string text)
		{
			Id = Interlocked.Decrement(ref _lastApplicationId);
			LogicType = logicType;
			Text = text;
		}

		public long Id { get; set; }

		public MessageLogicType LogicType { get; set; }

		public string Text { get; set; }

		[JsonIgnore]
		public PositiveButtonClick PositiveButtonCallback { get; set; }

		[JsonIgnore]
		public NegativeButtonClick NegativeButtonCallback { get; set; }

		/// <summary>
		/// The frontend's view of this message, set when it is shown.
		/// </summary>
		[JsonIgnore]
		public IFrontendMessage FrontendMessage { get; set; }
	}
}
