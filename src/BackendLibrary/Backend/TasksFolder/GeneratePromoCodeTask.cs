/*
 * Requests a new invite-a-friend promo code, checks the response type, and stores the code with
 * its expiration timestamp on the model. The model write and the save scheduling both happen
 * inside Model.Lock. The task is never necessary.
 */
using System;
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Backend.EngineFolder.Network;
using BackendLibrary.Backend.Exceptions;
using BackendLibrary.Backend.ModelFolder;
using BackendLibrary.Backend.ModelFolder.Internal;
using BackendLibrary.Backend.Network.Requests;
using BackendLibrary.Backend.Network.Responses;

namespace BackendLibrary.Backend.TasksFolder
{
	public class GeneratePromoCodeTask : Task
	{
		public GeneratePromoCodeTask(Action successContinuationAction = null, Action failContinuationAction = null) :
			base("GeneratePromoCodeTask", false, successContinuationAction, failContinuationAction)
		{
		}

		public override void ExecuteTask()
		{
			var request = new GenerateInviteFriendPromoCodeRequest ();
			var requestXml = request.GenerateRequestAndCatchExceptions ();
			// An empty or whitespace-only request counts as a failure before anything is sent.
			if (string.IsNullOrWhiteSpace (requestXml))
			{
				throw new LpEmptyRequestException ();
			}

			var response = ServerRequester.SendPostRequest (requestXml, GenerateInviteFriendPromoCodeRequest.GetMethodName ()).Result;
			if (response == null)
			{
				throw new LpNoResponseException ();
			}
			if (!(response is GenerateInviteFriendPromoCodeResponse))
			{
				throw new LpUnexpectedResponseException (response);
			}

			lock (Model.Lock)
			{
				ApplyResponseToModel (response as GenerateInviteFriendPromoCodeResponse);
				Engine.ScheduleSaveModelImmediately();
			}
		}

		private void ApplyResponseToModel(GenerateInviteFriendPromoCodeResponse response)
		{
			// A new object replaces any previous one, so the old code and its expiry are dropped
			// together.
			Engine.Instance.Model.InviteFriendPromoCode = new InviteFriendPromoCode(response.Code, response.ExpirationTimestamp);
		}
	}
}
