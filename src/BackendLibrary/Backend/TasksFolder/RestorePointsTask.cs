/*
 * Asks the server to move points from a previous account to this one, identified by email, phone
 * or a linked social account. ExecuteTask first checks that at least one identifier exists; if
 * none does, it logs a warning and shows the main screen without sending anything. Otherwise it
 * posts to restore-account, throws on an empty upload, a null reply or a wrong reply type, and
 * applies the result under Model.Lock. Success shows the server's text and schedules a sync;
 * failure steers the user to an email retry or to techsupport.
 */
using System;
using System.Linq;
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Backend.Exceptions;
using BackendLibrary.Backend.ModelFolder;
using BackendLibrary.Backend.ModelFolder.Questions;
using BackendLibrary.Backend.Network.Requests;
using BackendLibrary.Backend.Network.Responses;
using BackendLibrary.Backend.EngineFolder.Network;
using BackendLibrary.Backend.Utils.Messages;
using BackendLibrary.Utils.i18n;
using BackendLibrary.LogFolder;

namespace BackendLibrary.Backend.TasksFolder
{
    public class RestorePointsTask : Task
    {
        private readonly string _email;
        private readonly string _phone;

        public RestorePointsTask(string email, string phone, bool isNecessaryTask = false, Action successContinuationAction = null, Action failContinuationAction = null)
            : base("RestorePointsTask", isNecessaryTask, successContinuationAction, failContinuationAction)
        {
            _email = email;
            _phone = phone;
        }

        public override void ExecuteTask()
        {
            // Social account ids count as data here, even though only the email and phone are
            // passed to the request constructor.
            bool hasData = ! string.IsNullOrEmpty(_email) || ! string.IsNullOrEmpty(_phone) ||
                           ! string.IsNullOrEmpty(Engine.Instance.Model.VkontakteAccount.Id) ||
                           ! string.IsNullOrEmpty(Engine.Instance.Model.FacebookAccount.Id) ||
                           ! string.IsNullOrEmpty(Engine.Instance.Model.TwitterAccount.Id);
            if (!hasData)
            {
                LpLogger.LOG_W("No fields for restoring account");
                LpBackend.Instance.Frontend.ShowMainScreen();
                return;
            }

            // Send request
            RestoreAccountRequest request = new RestoreAccountRequest(_email, _phone);
            var uploadString = request.GenerateRequestAndCatchExceptions();
            if (string.IsNullOrWhiteSpace(uploadString))
            {
                throw new LpEmptyRequestException();
            }
            var response = ServerRequester.SendPostRequest(uploadString, "restore-account").Result;
            if (response == null)
            {
                throw new LpNoResponseException();
            }

            // Parse Response.
            if (! (response is RestorePointsResponse))
            {
                throw new LpUnexpectedResponseException(response);
            }

            lock (Model.Lock)
            {
                ApplyResponseToModel(response as RestorePointsResponse);
            }
        }

        private void ApplyResponseToModel(RestorePointsResponse response)
        {
            // The loading indicator is hidden before either outcome is shown.
            LpBackend.Instance.Frontend.HideLoadingIndicator();

            // Show success message and exit; the sync brings the moved points to the main screen.
            if (response.Success)
            {
                ApplicationMessage.CreateOkMessage(MessageLogicType.RestoreAccountAccepted, response.ResultText, () => LpBackend.Instance.Frontend.ShowMainScreen());
                Engine.ScheduleSync();
            }
            else
            {
                // If we didn't find it by phone number, try email. Otherwise, send the message to techsupport.
                if (! string.IsNullOrEmpty(_phone) && string.IsNullOrEmpty(_email))
                {
                    // Try Email.
                    var questions = from q in Engine.Instance.Model.PartnerInfo.Questions
                                        where q.Type == QuestionType.EditEmail
                                        select q;
                    // The loop returns on its first pass, so only the first EditEmail question is
                    // shown; if there is none, control falls through to techsupport.
                    foreach (var question in questions)
                    {
                        LpBackend.Instance.Frontend.ShowRestoreAccountScreen(question, I18N.CANT_FIND_PHONE_IN_DATABASE + "\n\n" + I18N.MOVE_POINTS_BY_EMAIL, true);
                        return;
                    }

                    // If this partner does not support Email, tell to techsupport.
                    LpBackend.Instance.Frontend.ShowRestoreAccountTechsupportScreen(I18N.MOVE_POINTS_BY_TECHSUPPORT);
                    return;
                }

                LpBackend.Instance.Frontend.ShowRestoreAccountTechsupportScreen(I18N.CANT_FIND_EMAIL_IN_DATABASE + "\n\n" + I18N.MOVE_POINTS_BY_TECHSUPPORT);
            }
        }
    }
}
