/*
 * Sends a language-change request to the server and accepts only a ChangeLanguageResponse. It
 * throws on an empty request, a missing response or a response of any other type, and writes
 * nothing from the response to the model. When the task is not marked necessary, its success path
 * also calls FailEventsHandler.OnChangeLanguageOnInfoScreen.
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
	public class ChangeLanguageTask : Task
	{
		public ChangeLanguageTask(bool isNecessaryTask, Action successContinuationAction = null, Action failContinuationAction = null) : base(
			"ChangeLanguageTask", isNecessaryTask, successContinuationAction, failContinuationAction)
		{
			// Appended with += so that any success action passed to the constructor still runs
			// alongside this one.
			SuccessContinuationAction += () =>
				{
					if (!IsNecessaryTask)
					{
						FailEventsHandler.OnChangeLanguageOnInfoScreen ();
					}
				};
		}

		public override void ExecuteTask()
		{
			var request = new ChangeLanguageRequest ();
			var requestXml = request.GenerateRequestAndCatchExceptions ();
			if (string.IsNullOrWhiteSpace (requestXml))
			{
				throw new LpEmptyRequestException ();
			}

			var response = ServerRequester.SendPostRequest (requestXml, ChangeLanguageRequest.GetMethodName ())
			                              .Result;
			if (response == null)
			{
				throw new LpNoResponseException ();
			}
			if (!(response is ChangeLanguageResponse))
			{
				throw new LpUnexpectedResponseException (response);
			}
		}
	}
}
