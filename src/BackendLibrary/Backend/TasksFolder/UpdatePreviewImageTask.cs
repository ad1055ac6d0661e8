/*
 * A task that asks the frontend to refresh one card's preview image. The card id is appended to
 * the task name, and the task is created as not necessary.
 */
using System;
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Backend.ModelFolder;
using BackendLibrary.Backend.ModelFolder.Cards;

namespace BackendLibrary.Backend.TasksFolder
{
	public class UpdatePreviewImageTask : Task
	{
		private readonly Card _card;

		public UpdatePreviewImageTask(Card card, Action successContinuationAction = null, Action failContinuationAction = null)
			: base("UpdatePreviewImageTask: " + card.Id, false, successContinuationAction, failContinuationAction)
		{
			_card = card;
		}

		public override void ExecuteTask()
		{
			LpBackend.Instance.Frontend.UpdatePreviewImage(_card);
		}
	}
}
