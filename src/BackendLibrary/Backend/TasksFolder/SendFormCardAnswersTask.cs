/*
 * Sends the answers held in a form card to the server's submit-form endpoint and shows the
 * server's result text. ExecuteTask throws on an empty upload, a null reply or a reply that is not
 * a SubmitFormResponse. Otherwise it applies the reply and schedules an immediate save, both under
 * Model.Lock.
 */
using System;
using BackendLibrary.Backend.ModelFolder.Cards.Coupons;
using BackendLibrary.Backend.Network.Requests;
using BackendLibrary.Backend.Network.Responses;
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Backend.EngineFolder.Network;
using BackendLibrary.Backend.Utils.Messages;
using BackendLibrary.Backend.Exceptions;
using BackendLibrary.Backend.ModelFolder;

namespace BackendLibrary.Backend.TasksFolder
{
    public class SendFormCardAnswersTask : Task
    {
        /// <summary>
        /// The form card is passed unchanged to SubmitFormRequest.
        /// </summary>
        private readonly FormCard _formCard;

        public SendFormCardAnswersTask(FormCard formCard, Action successContinuationAction = null, Action failContinuationAction = null)
        : base("SendFormCardAnswersTask", false, successContinuationAction, failContinuationAction)
        {
            _formCard = formCard;
        }

        public override void ExecuteTask()
        {
            // Send request.
            SubmitFormRequest request = new SubmitFormRequest(_formCard);
            var uploadString = request.GenerateRequestAndCatchExceptions();
            if (string.IsNullOrWhiteSpace(uploadString))
            {
                throw new LpEmptyRequestException();
            }
            var response = ServerRequester.SendPostRequest(uploadString, "submit-form").Result;
            if (response == null)
            {
                throw new LpNoResponseException();
            }

            // Parse Response.
            if (!(response is SubmitFormResponse))
            {
                throw new LpUnexpectedResponseException(response);
            }
            lock (Model.Lock)
            {
                ApplyResponseToModel(response as SubmitFormResponse);
                // The save is scheduled for both outcomes, inside the lock and after the reply is
                // applied.
                Engine.ScheduleSaveModelImmediately();
            }
        }

        private void ApplyResponseToModel(SubmitFormResponse response)
        {
            // On success the OK message's callback returns the user to the main screen and an
            // UberSync is scheduled. On failure the same message type appears with no callback and
            // nothing is synced.
            if (response.Success)
            {
                ApplicationMessage.CreateOkMessage(
                    MessageLogicType.SubmitFormResult, response.ResultText, 
                    () => LpBackend.Instance.Frontend.ShowMainScreen());
                Engine.ScheduleUberSync();
                
            }
            else
            {
                ApplicationMessage.CreateOkMessage(
                    MessageLogicType.SubmitFormResult, response.ResultText, null);
            }
        }
    }
}
