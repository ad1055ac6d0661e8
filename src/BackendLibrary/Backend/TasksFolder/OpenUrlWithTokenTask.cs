/*
 * Requests a personal URL token of a caller-chosen type and opens a caller-supplied URL template
 * with that token filled in. It builds the upload string and posts it to get-personal-url-token.
 * It rejects empty, null or mistyped results by throwing, and otherwise applies the response. With
 * no fail action given, the default hides the loading indicator and shows an OK message saying the
 * function is unavailable.
 */
using System;
using BackendLibrary.Backend.Exceptions;
using BackendLibrary.Backend.Network.Requests;
using BackendLibrary.Backend.Network.Responses;
using BackendLibrary.Backend.EngineFolder.Network;
using BackendLibrary.Backend.Utils.Messages;
using BackendLibrary.Utils.i18n;

namespace BackendLibrary.Backend.TasksFolder
{
    public class OpenUrlWithTokenTask : Task
    {
        private bool _openInFullBrowser;
        private string _tokenType;
        private string _url;

        public OpenUrlWithTokenTask(string tokenType, string url, bool openInFullBrowser = false, Action successContinuationAction = null, Action failContinuationAction = null)
        : base("OpenUrlWithTokenTask", false, successContinuationAction, failContinuationAction)
        {
            _tokenType = tokenType;
            _url = url;
            _openInFullBrowser = openInFullBrowser;
            if (failContinuationAction == null)
            {
                FailContinuationAction = DefaultFailContinuationAction;
            }
        }

        public override void ExecuteTask()
        {
            GetPersonalUrlTokenRequest request = new GetPersonalUrlTokenRequest(_tokenType);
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

            // String.Format puts the token into {0}: a template "page?t={0}" with token "abc"
            // yields "page?t=abc". A template without {0} opens unchanged, and any literal braces
            // must be doubled or Format throws.
            string url = String.Format(_url, response.Token);
            // Goes through LpBackend rather than the frontend directly, passing the flag that
            // chooses the full browser.
            LpBackend.Instance.OpenUrl(url, _openInFullBrowser);
        }

        public void DefaultFailContinuationAction()
        {
            LpBackend.Instance.Frontend.HideLoadingIndicator();
            ApplicationMessage.CreateOkMessage(MessageLogicType.SorryFunctionUnvailable, I18N.SORRY_FUNCTION_UNVAILABLE, null);
        }
    }
}
