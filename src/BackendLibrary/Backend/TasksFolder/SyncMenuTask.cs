/*
 * Requests the delivery menu, waits for the reply on the calling thread, and throws on an empty
 * request, a missing reply or a reply of another type. On success the menu from the
 * SyncMenuResponse replaces the model's menu under Model.Lock, then a model save is scheduled and
 * the main screen is told to update.
 */
using System;
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Backend.EngineFolder.Network;
using BackendLibrary.Backend.Exceptions;
using BackendLibrary.Backend.ModelFolder;
using BackendLibrary.Backend.Network.Requests;
using BackendLibrary.Backend.Network.Responses;

namespace BackendLibrary.Backend.TasksFolder
{
	/// <summary>
	/// Downloads the delivery menu into the model, saves it and refreshes the main screen.
	/// </summary>
	public class SyncMenuTask : Task
	{
		public SyncMenuTask(bool isNecessaryTask, Action successContinuationAction = null, Action failContinuationAction = null)
			: base("SyncMenuTask", isNecessaryTask, successContinuationAction, failContinuationAction)
		{
		}

		public override void ExecuteTask()
		{
			string request = new SyncMenuRequest().GenerateRequestAndCatchExceptions();
			if (string.IsNullOrWhiteSpace(request))
			{
				throw new LpEmptyRequestException();
			}
			Response response = ServerRequester.SendPostRequest(request, SyncMenuRequest.GetMethodName()).Result;
			if (response == null)
			{
				throw new LpNoResponseException();
			}
			if (!(response is SyncMenuResponse))
			{
				throw new LpUnexpectedResponseException(response);
			}
			// Readers that take the same lock, as MainScreenActivity.Refresh does, see the model
			// wholly before or wholly after the swap.
			lock (Model.Lock)
			{
				Engine.Instance.Model.Menu = (response as SyncMenuResponse).Menu;
			}
			// Runs after the lock is released, so the save and the screen update don't hold
			// Model.Lock.
			Engine.ScheduleSaveModelImmediately();
			LpBackend.Instance.Frontend.UpdateMainScreen();
		}
	}
}
