/*
 * Fetches partner information from the server and replaces the model's PartnerInfo with it,
 * scheduling a model save within the same Model.Lock section. A failure to build a request, to get
 * any response, or to get the expected response type throws before the model is touched.
 */
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Backend.EngineFolder.Network;
using BackendLibrary.Backend.Exceptions;
using BackendLibrary.Backend.ModelFolder;
using BackendLibrary.Backend.Network.Requests;
using BackendLibrary.Backend.Network.Responses;

namespace BackendLibrary.Backend.TasksFolder
{
	public class GetPartnerInfoTask : Task
	{
		public GetPartnerInfoTask (bool isNecessaryTask = false, System.Action successContinuationAction = null,
								   System.Action failContinuationAction = null) : base(
			"GetPartnerInfoTask", isNecessaryTask, successContinuationAction, failContinuationAction)
		{
		}

		public override void ExecuteTask()
		{
			var request = new GetPartnerInfoRequest ();
			string requestXml = request.GenerateRequestAndCatchExceptions ();
			if (string.IsNullOrWhiteSpace (requestXml))
			{
				throw new LpEmptyRequestException ();
			}

            var response = ServerRequester.SendPostRequest (requestXml, GetPartnerInfoRequest.GetMethodName ()).Result;
			if (response == null)
			{
				throw new LpNoResponseException ();
			}
			if (!(response is GetPartnerInfoResponse))
			{
				throw new LpUnexpectedResponseException (response);
			}

			lock (Model.Lock)
			{
				ApplyResponseToModel (response as GetPartnerInfoResponse);
				Engine.ScheduleSaveModelImmediately ();
			}
		}

		private void ApplyResponseToModel(GetPartnerInfoResponse response)
		{
			// Assigned directly with no merge, so the previous partner info is replaced by
			// whatever the server sent.
			Engine.Instance.Model.PartnerInfo = response.PartnerInfo;
		}
	}
}
