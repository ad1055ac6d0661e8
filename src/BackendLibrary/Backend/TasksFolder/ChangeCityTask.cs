/*
 * Builds a city-change request, posts it and waits for the reply, then accepts only a
 * ChangeCityResponse, throwing a distinct exception for an empty request, no reply or a reply of
 * another type; the constructor adds one more success step for tasks that are not necessary.
 */
using System;
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Backend.EngineFolder.Network;
using BackendLibrary.Backend.Exceptions;
using BackendLibrary.Backend.Network.Requests;
using BackendLibrary.Backend.Network.Responses;

namespace BackendLibrary.Backend.TasksFolder
{
	/// <summary>
	/// Sends the model's city to the server, in the form of ChangeLanguageTask: outside the launch,
	/// texts and the main screen are refreshed.
	/// </summary>
	public class ChangeCityTask : Task
	{
		public ChangeCityTask(bool isNecessaryTask, Action successContinuationAction = null, Action failContinuationAction = null)
			: base("ChangeCityTask", isNecessaryTask, successContinuationAction, failContinuationAction)
		{
			// Added on top of whatever success action the caller passed; for a necessary task this
			// step does nothing.
			SuccessContinuationAction += () =>
			{
				if (!IsNecessaryTask)
				{
					FailEventsHandler.OnChangeLanguageOnInfoScreen();
				}
			};
		}

		public override void ExecuteTask()
		{
			string request = new ChangeCityRequest().GenerateRequestAndCatchExceptions();
			if (string.IsNullOrWhiteSpace(request))
			{
				throw new LpEmptyRequestException();
			}
			// .Result blocks this thread until the post completes; nothing from the reply is
			// stored, only its type is checked below.
			Response response = ServerRequester.SendPostRequest(request, ChangeCityRequest.GetMethodName()).Result;
			if (response == null)
			{
				throw new LpNoResponseException();
			}
			if (!(response is ChangeCityResponse))
			{
				throw new LpUnexpectedResponseException(response);
			}
		}
	}
}
