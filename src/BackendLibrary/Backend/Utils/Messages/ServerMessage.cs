using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Backend.ModelFolder;

namespace BackendLibrary.Backend.Utils.Messages
{
	/// <summary>
	/// A message from the server, kept in the model until the user has seen it; the answer goes
	/// back with the next sync.
	/// </summary>
	public class ServerMessage : Message
	{
		public ServerMessage()
		{
			PositiveButtonCallback = OkButtonClicked;
		}

		public int CardId { get; set; }

		public int Points { get; set; }

		public bool WasShown { get; set; }

		/// <summary>
		/// Marks this message (and the model's copy) as shown and answered, and saves the model.
		/// </summary>
		public void OkButtonClicked()
		{
			WasShown = true;
			Model model = Engine.Instance.Model;
			lock (Model.Lock)
			{
				foreach (ServerMessage message in model.Messages)
				{
					if (message.Id == Id)
					{
						message.WasShown = true;
					}
				}
				if (!model.AnsweredMessageIds.Contains(Id))
				{
					model.AnsweredMessageIds.Add(Id);
				}
			}
			Engine.ScheduleSaveModelImmediately();
		}

		/// <summary>
		/// A fresh message to show again from one kept in the cached model.
		/// </summary>
		public static Message CreateMessageFromCached(ServerMessage cachedMessage)
		{
			return new ServerMessage
			{
				Id = cachedMessage.Id,
				LogicType = cachedMessage.LogicType,
				Text = cachedMessage.Text,
				CardId = cachedMessage.CardId,
				Points = cachedMessage.Points
			};
		}
	}
}
