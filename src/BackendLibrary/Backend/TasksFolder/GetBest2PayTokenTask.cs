/*
 * Obtains a payment token from the server and opens the given URL with the token appended as a
 * query parameter. The token passes through Crypto.GetBest2PayEncryptedToken before it is used.
 * The frontend is told whether to open the URL in a full browser. Nothing is written to the model,
 * even though this step runs under Model.Lock.
 */
using System;
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Backend.EngineFolder.Network;
using BackendLibrary.Backend.Exceptions;
using BackendLibrary.Backend.ModelFolder;
using BackendLibrary.Backend.Network.Requests;
using BackendLibrary.Backend.Network.Responses;
using BackendLibrary.Backend.Utils;

namespace BackendLibrary.Backend.TasksFolder
{
	public class GetBest2PayTokenTask : Task
	{
		/// <summary>
		/// Should already carry a query string, because the token is joined with an ampersand:
		/// page?id=1 becomes page?id=1&amp;token= followed by the encoded token.
		/// </summary>
		private readonly string _url;
		private bool _openInFullBrowser;

		public GetBest2PayTokenTask(string url, bool openInFullBrowser, Action successContinuationAction = null,
		                            Action failContinuationAction = null) : base("GetBest2PayTokenTask", false,
			successContinuationAction, failContinuationAction)
		{
			_url = url;
			_openInFullBrowser = openInFullBrowser;
		}

		public override void ExecuteTask()
		{
			var request = new GetBest2PayTokenRequest ();
			var requestXml = request.GenerateRequestAndCatchExceptions ();
			if (string.IsNullOrWhiteSpace (requestXml))
			{
				throw new LpEmptyRequestException ();
			}

			var response = ServerRequester.SendPostRequest (requestXml, GetBest2PayTokenRequest.GetMethodName ())
			                              .Result;
			if (response == null)
			{
				throw new LpNoResponseException ();
			}
			if (!(response is GetBest2PayTokenResponse))
			{
				throw new LpUnexpectedResponseException (response);
			}

			lock (Model.Lock)
			{
				ApplyResponseToModel (response as GetBest2PayTokenResponse);
			}
		}

		private void ApplyResponseToModel(GetBest2PayTokenResponse response)
		{
			var urlEncodedToken = Crypto.GetBest2PayEncryptedToken (response.Token);
			LpBackend.Instance.Frontend.OpenUrl (_url + "&token=" + urlEncodedToken, _openInFullBrowser);
		}
	}
}
