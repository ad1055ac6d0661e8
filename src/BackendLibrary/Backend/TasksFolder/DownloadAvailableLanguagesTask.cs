/*
 * Downloads the available languages and the prompt text and writes them into the model under
 * Model.Lock. It then restores a persisted language choice or asks the user to choose one. The
 * task is always created as necessary. The model save is scheduled after the lock is released, so
 * it happens whichever branch was taken.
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
	public class DownloadAvailableLanguagesTask : Task
	{
		public DownloadAvailableLanguagesTask(Action successContinuationAction = null,
		                                      Action failContinuationAction = null) : base(
			"DownloadAvailableLanguagesTask", true, successContinuationAction, failContinuationAction)
		{
		}

		public override void ExecuteTask()
		{
			var request = new GetLanguagesRequest ();
			var requestXml = request.GenerateRequestAndCatchExceptions ();
			if (string.IsNullOrWhiteSpace (requestXml))
			{
				throw new LpEmptyRequestException ();
			}

			var response = ServerRequester.SendPostRequest (requestXml, GetLanguagesRequest.GetMethodName ())
			                              .Result;
			if (response == null)
			{
				throw new LpNoResponseException ();
			}
			if (!(response is GetLanguagesResponse))
			{
				throw new LpUnexpectedResponseException (response);
			}

			lock (Model.Lock)
			{
				ApplyResponseToModel (response as GetLanguagesResponse);
			}

			// Runs outside the lock, and is reached only when none of the checks above threw.
			Engine.ScheduleSaveModelImmediately ();
		}

		private void ApplyResponseToModel(GetLanguagesResponse response)
		{
			Engine.Instance.Model.Languages = response.Languages;
			Engine.Instance.Model.TextToAskLanguage = response.TextToAskLanguage;

			// A persisted id of 0 means nothing has been chosen yet. Any non-zero id, such as 3,
			// is copied to SelectedLanguageId and passed to OnSelectedOnSelectLanguageMessage
			// without prompting and without checking it against the new list.
			if (Engine.Instance.PersistenceFields.SelectedLanguageId != 0)
			{
				Engine.Instance.Model.SelectedLanguageId = Engine.Instance.PersistenceFields.SelectedLanguageId;
				LpBackend.Instance.OnSelectedOnSelectLanguageMessage (Engine.Instance.PersistenceFields.SelectedLanguageId);

			}
			else
			{
				// Prompts with the freshly downloaded list, passing ExitApplication as the
				// message's other action.
				ApplicationMessage.CreateSelectLanguageMessage (response.TextToAskLanguage, response.Languages, 
				                                                I18N.CONTINUE, "",
				                                                LpBackend.Instance.Frontend.ExitApplication);
			}
		}
	}
}
