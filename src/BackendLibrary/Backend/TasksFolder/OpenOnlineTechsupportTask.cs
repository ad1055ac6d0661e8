/*
 * Fetches a personal URL token of type "client-account" from the server and opens the URL that the
 * response returns in the frontend. It throws on an empty upload, a null response or a response of
 * the wrong type. Unless the caller supplies its own fail action, a failure hides the loading
 * indicator and shows the techsupport screen instead.
 */
using System;
using BackendLibrary.Backend.Exceptions;
using BackendLibrary.Backend.Network.Requests;
using BackendLibrary.Backend.Network.Responses;
using BackendLibrary.Backend.EngineFolder.Network;

namespace BackendLibrary.Backend.TasksFolder
{
	public class OpenOnlineTechsupportTask : Task
	{
		public OpenOnlineTechsupportTask(Action successContinuationAction = null, Action failContinuationAction = null)
		: base("OpenOnlineTechsupportTask", false, successContinuationAction, failContinuationAction)
		{
			if (failContinuationAction == null)
			{
				FailContinuationAction = DefaultFailContinuationAction;
			}
		}

		public override void ExecuteTask()
		{
			GetPersonalUrlTokenRequest request = new GetPersonalUrlTokenRequest("client-account");
			var uploadString = request.GenerateRequestAndCatchExceptions();
			if (string.IsNullOrWhiteSpace(uploadString))
			{
				throw new LpEmptyRequestException();
			}

		    var response = ServerRequester.SendPostRequest(uploadString, "get-personal-url-token").Result;
			if (response == null)
			{
				throw new LpNoResponseException();
			}

			if (!(response is GetPersonalUrlTokenResponse))
			{
				throw new LpUnexpectedResponseException(response);
			}

			ApplyResponse(response as GetPersonalUrlTokenResponse);
		}

		private void ApplyResponse(GetPersonalUrlTokenResponse response)
		{
			LpBackend.Instance.Frontend.HideLoadingIndicator();
			// The response's Url is opened as given; the token itself is not used here.
			LpBackend.Instance.Frontend.OpenUrl(response.Url, false);
		}

		public void DefaultFailContinuationAction()
		{
			LpBackend.Instance.Frontend.HideLoadingIndicator();
			LpBackend.Instance.Frontend.ShowTechsupportScreen();
		}

	}
}
