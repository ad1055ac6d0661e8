/*
 * Downloads the current translated texts from the server and makes them live, inside Model.Lock.
 * The texts are cached, their version is recorded on the model, I18N switches to them, and a model
 * save is scheduled. LoadI18NTask later relies on that recorded version to reload these texts from
 * the cache.
 */
using System;
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Backend.EngineFolder.Network;
using BackendLibrary.Backend.Exceptions;
using BackendLibrary.Backend.ModelFolder;
using BackendLibrary.Backend.Network.Requests;
using BackendLibrary.Backend.Network.Responses;
using BackendLibrary.CacheFolder;
using BackendLibrary.TextsFolder;
using BackendLibrary.Utils.i18n;

namespace BackendLibrary.Backend.TasksFolder
{
	public class GetI18NTask : Task
	{
		public GetI18NTask(bool isNecessaryTask = false, Action successContinuationAction = null,
		                   Action failContinuationAction = null) : base("GetI18NTask", isNecessaryTask,
			successContinuationAction, failContinuationAction)
		{
		}

		public override void ExecuteTask()
		{
			var request = new GetI18NRequest ();
			var requestXml = request.GenerateRequestAndCatchExceptions ();
			if (string.IsNullOrWhiteSpace (requestXml))
			{
				throw new LpEmptyRequestException ();
			}

			var response = ServerRequester.SendPostRequest (requestXml, GetI18NRequest.GetMethodName ()).Result;
			if (response == null)
			{
				throw new LpNoResponseException ();
			}
			if (!(response is GetI18NResponse))
			{
				throw new LpUnexpectedResponseException (response);
			}

			lock (Model.Lock)
			{
				ApplyResponseToModel (response as GetI18NResponse);
				Engine.ScheduleSaveModelImmediately ();
			}
		}

		private void ApplyResponseToModel(GetI18NResponse response)
		{
			ServerTexts serverTexts = response.ServerTexts;

			// Cached before the version is stored. A saved model then does not point at a version
			// whose texts were never written to the cache.
			TextsCache.SaveTexts (serverTexts);

			Engine.Instance.Model.TextsVersion = serverTexts.Version;

			I18N.SetTextSource(serverTexts);
		}
	}
}
