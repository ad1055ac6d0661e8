/*
 * Downloads the city list and the prompt text and stores both in the model under Model.Lock. It
 * then either restores a previously persisted city choice or asks the user to pick one. The task
 * is always created as necessary. Unlike the languages task, it does not schedule a model save
 * itself.
 */
using System;
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Backend.EngineFolder.Network;
using BackendLibrary.Backend.Exceptions;
using BackendLibrary.Backend.ModelFolder;
using BackendLibrary.Backend.Network.Requests;
using BackendLibrary.Backend.Network.Responses;
using BackendLibrary.Backend.Utils.Messages;
using BackendLibrary.Utils.i18n;

namespace BackendLibrary.Backend.TasksFolder
{
	public class DownloadAvailableCitiesTask : Task
	{
		public DownloadAvailableCitiesTask(Action successContinuationAction = null,
		                                   Action failContinuationAction = null) : base("DownloadAvailableCitiesTask",
			true, successContinuationAction, failContinuationAction)
		{
		}

		public override void ExecuteTask()
		{
			var request = new GetCitiesRequest ();
			var requestXml = request.GenerateRequestAndCatchExceptions ();
			if (string.IsNullOrWhiteSpace (requestXml))
			{
				throw new LpEmptyRequestException ();
			}

			var response = ServerRequester.SendPostRequest (requestXml, GetCitiesRequest.GetMethodName ())
			                              .Result;
			if (response == null)
			{
				throw new LpNoResponseException ();
			}
			if (!(response is GetCitiesResponse))
			{
				throw new LpUnexpectedResponseException (response);
			}

			lock (Model.Lock)
			{
				ApplyResponseToModel (response as GetCitiesResponse);
			}
		}

		private void ApplyResponseToModel(GetCitiesResponse response)
		{
			Engine.Instance.Model.Cities = response.Cities;
			Engine.Instance.Model.TextToAskCity = response.TextToAskCity;

			// Zero means no city was persisted. Any other id is applied without prompting and
			// without checking it against the new list: a persisted id of 5 sets SelectedCityId to
			// 5 and passes 5 to OnSelectedOnSelectCityMessage.
			if (Engine.Instance.PersistenceFields.SelectedCityId != 0)
			{
				Engine.Instance.Model.SelectedCityId = Engine.Instance.PersistenceFields.SelectedCityId;
				LpBackend.Instance.OnSelectedOnSelectCityMessage (Engine.Instance.PersistenceFields.SelectedCityId);

			}
			else
			{
				// With no stored choice, the user is prompted with the freshly downloaded cities.
				// The frontend's ExitApplication is handed to the message as its other action.
				ApplicationMessage.CreateSelectCityMessage (response.TextToAskCity, response.Cities,
				                                         I18N.CONTINUE, "",
				                                         LpBackend.Instance.Frontend.ExitApplication);
			}
		}
	}
}
