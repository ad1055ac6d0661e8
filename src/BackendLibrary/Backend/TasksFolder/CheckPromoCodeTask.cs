/*
 * Checks a promo code with the server and branches on the result string it returns. The base task
 * gets no success action; the accepted and rejected actions are held here and invoked from
 * ApplyResponseToModel, which runs under Model.Lock after the response type is checked. Both
 * accepted and rejected stop future promo-code prompts and schedule a model save. Retry only shows
 * a wrong-code message.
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
	public class CheckPromoCodeTask : Task
	{
		/// <summary>
		/// Invoked directly from ApplyResponseToModel on an accepted result, while Model.Lock is
		/// still held.
		/// </summary>
		private readonly Action _acceptedContinuationAction;
		/// <summary>
		/// Invoked only when the user dismisses the OK message shown for a rejected result, not
		/// straight away.
		/// </summary>
		private readonly Action _rejectedContinuationAction;

		public CheckPromoCodeTask(bool isNecessaryTask, Action acceptedContinuationAction, Action rejectedContinuationAction, Action failContinuationAction) : base(
			"CheckPromoCodeTask", isNecessaryTask, null, failContinuationAction)
		{
			_acceptedContinuationAction = acceptedContinuationAction;
			_rejectedContinuationAction = rejectedContinuationAction;
		}

		public override void ExecuteTask()
		{
			var request = new CheckPromoCodeRequest ();
			var requestXml = request.GenerateRequestAndCatchExceptions ();
			if (string.IsNullOrWhiteSpace (requestXml))
			{
				throw new LpEmptyRequestException ();
			}

			var response = ServerRequester.SendPostRequest (requestXml, CheckPromoCodeRequest.GetMethodName ())
			                              .Result;
			if (response == null)
			{
				throw new LpNoResponseException ();
			}
			if (!(response is CheckPromoCodeResponse))
			{
				throw new LpUnexpectedResponseException (response);
			}

			lock (Model.Lock)
			{
				ApplyResponseToModel (response as CheckPromoCodeResponse);
			}
		}

		private void ApplyResponseToModel(CheckPromoCodeResponse response)
		{
			// Phone confirmation is copied before the switch, so it is stored whatever the result
			// string is.
			Engine.Instance.Model.PhoneConfirmation = response.PhoneConfirmation;
			// Matching is exact and case-sensitive. Any other value changes nothing beyond the
			// phone confirmation and calls no continuation.
			switch (response.Result)
			{
				case "accepted":
					Engine.Instance.Model.DoNotAskUserAboutPromoCodeAnymore = true;
					Engine.DoNotAskUserAboutPromoCodeAnymore = true;
					Engine.ScheduleSaveModelImmediately ();
					// A follow-up sync is queued only for an accepted code. It is created as not
					// necessary.
					Engine.ScheduleTaskImmediately (new SyncTask (false));
					_acceptedContinuationAction ();
					break;
				case "retry":
					ApplicationMessage.CreateWrongPromoCodeMessage (response.ResultText);
					break;
				case "rejected":
					Engine.Instance.Model.DoNotAskUserAboutPromoCodeAnymore = true;
					Engine.DoNotAskUserAboutPromoCodeAnymore = true;
					Engine.ScheduleSaveModelImmediately ();
					ApplicationMessage.CreateOkMessage (MessageLogicType.CHECK_PROMO_CODE_RESULT, response.ResultText,
					                                    () =>
						                                    {
							                                    _rejectedContinuationAction ();
						                                    });
					break;
			}
		}
	}
}
