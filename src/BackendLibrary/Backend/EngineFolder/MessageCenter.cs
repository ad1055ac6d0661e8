using System;
using System.Collections.Generic;
using System.Linq;
using BackendLibrary.Backend.ModelFolder;
using BackendLibrary.Backend.Utils.Messages;
using BackendLibrary.LogFolder;

namespace BackendLibrary.Backend.EngineFolder
{
	/// <summary>
	/// Queues messages and shows them one at a time through the frontend.
	/// </summary>
	public class MessageCenter
	{
		private readonly object _lock = new object();
		private readonly List<Message> _queue = new List<Message>();
		private Message _current;

		/// <summary>
		/// True while a message is on screen; the next one waits until it ends.
		/// </summary>
		public bool IsMessageShowing { get; set; }

		/// <summary>
		/// Queues a message (a server message already queued or on screen is skipped) and shows
		/// it when nothing else is showing.
		/// </summary>
		public void AddMessage(Message message)
		{
			lock (_lock)
			{
				if (message.Id > 0 && (_current?.Id == message.Id || _queue.Any(queued => queued.Id == message.Id)))
				{
					return;
				}
				_queue.Add(message);
			}
			TryToShowNextMessage();
		}

		public void TryToShowNextMessage()
		{
			Message next;
			lock (_lock)
			{
				if (IsMessageShowing || _queue.Count == 0)
				{
					return;
				}
				next = _queue[0];
				_queue.RemoveAt(0);
				_current = next;
				IsMessageShowing = true;
			}
			try
			{
				next.FrontendMessage = LpBackend.Instance.Frontend.CreateFrontendMessage(next);
				next.FrontendMessage.ShowMessage();
			}
			catch (Exception e)
			{
				LpLogger.LOG_E("Could not show message " + next.LogicType, e);
				OnMessageEndShowing(next.Id);
			}
		}

		public void OnMessageStartShowing(long messageId)
		{
			lock (_lock)
			{
				IsMessageShowing = true;
			}
		}

		/// <summary>
		/// The message has left the screen: the next one is shown. A repeated call for a message
		/// that already ended does nothing.
		/// </summary>
		public void OnMessageEndShowing(long messageId)
		{
			lock (_lock)
			{
				if (_current != null && _current.Id != messageId)
				{
					return;
				}
				_current = null;
				IsMessageShowing = false;
			}
			TryToShowNextMessage();
		}

		/// <summary>
		/// The message on screen, queued, or kept in the model; null when there is none.
		/// </summary>
		public Message GetMessageById(long messageId)
		{
			lock (_lock)
			{
				Message found = _current?.Id == messageId ? _current : _queue.FirstOrDefault(message => message.Id == messageId);
				if (found != null)
				{
					return found;
				}
			}
			lock (Model.Lock)
			{
				return Engine.Instance.Model.Messages.FirstOrDefault(message => message.Id == messageId);
			}
		}

		/// <summary>
		/// Whether a message of this kind is on screen or waiting.
		/// </summary>
		public bool Contains(MessageLogicType logicType)
		{
			lock (_lock)
			{
				return _current?.LogicType == logicType || _queue.Any(message => message.LogicType == logicType);
			}
		}
	}
}
