/*
 * Registers this installation with the server and stores the identity it returns. ExecuteTask
 * posts a RegisterRequest to register and throws on an empty upload, a null reply or a reply that
 * is not a RegisterResponse. The reply is then applied under Model.Lock. Applying it validates
 * acceptance, the client id and the public id before writing anything. It then records the clock
 * offset and account settings, persists the client id and keychain device id, and schedules
 * exactly one follow-up: language choice, city choice or the regular first-launch tasks.
 */
using System;
using System.Threading.Tasks;
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Backend.EngineFolder.Network;
using BackendLibrary.Backend.Exceptions;
using BackendLibrary.Backend.ModelFolder;
using BackendLibrary.Backend.Network.Requests;
using BackendLibrary.Backend.Network.Responses;
using BackendLibrary.CacheFolder;

namespace BackendLibrary.Backend.TasksFolder
{
	public class RegisterTask : Task
	{
        public RegisterTask(Action successContinuationAction = null, Action failContinuationAction = null)
            : base("RegisterTask", true, successContinuationAction, failContinuationAction)
        {
        }

        public override void ExecuteTask()
        {
            // Send request.
            RegisterRequest request = new RegisterRequest();
            var uploadString = request.GenerateRequestAndCatchExceptions();
            if (string.IsNullOrWhiteSpace(uploadString))
            {
                throw new LpEmptyRequestException();
            }
            var response = ServerRequester.SendPostRequest(uploadString, "register").Result;
            if (response == null)
            {
                throw new LpNoResponseException();
            }

            // Parse response.
            if (! (response is RegisterResponse))
            {
                throw new LpUnexpectedResponseException(response);
            }

            lock (Model.Lock)
            {
                ApplyResponseToModel(response as RegisterResponse);
            }
        }

	    private void ApplyResponseToModel(RegisterResponse response)
	    {
	        // These three checks run before any model field is written, so a rejected or
	        // incomplete reply leaves the model as it was.
	        if (! response.Accepted)
	        {
                throw new LpNecessaryTaskFailedException("Server rejected registration. Reason:" + response.RejectedReason);
	        }
	        if (string.IsNullOrEmpty(response.ClientId))
	        {
	            throw new LpNecessaryTaskFailedException("Client id from register response is null");
	        }
            if (response.PublicId == 0)
            {
                throw new LpNecessaryTaskFailedException("Public id from register response is 0");
            }

            // The offset is local time minus server time: local 1,000,500 ms and server 1,000,000
            // ms give 500, meaning the device clock is ahead.
            Engine.Instance.Model.TimeDiffClientServer = EngineUtils.CurrentTimestampMilis - response.CurrentServerTimestamp;

            Engine.Instance.Model.ClientId = response.ClientId;
            Engine.Instance.Model.PublicId = response.PublicId;
            Engine.Instance.Model.IsFirstLaunchFromServer = response.FirstInstall;
            Engine.Instance.Model.FirstInstallTimestamp = response.FirstInstallTimestamp;

            // Place for Insights integration.
            try
            {
                if (Xamarin.Insights.IsInitialized)
                {
                    Xamarin.Insights.Identify("" + Engine.Instance.Model.PublicId, "name", "" + Engine.Instance.Model.PublicId);
                }
            }
            catch
            {
            }

		    Engine.Instance.Model.MultiLanguage = response.MultiLanguage;
            Engine.Instance.Model.SelectedLanguageId = response.SelectedLanguageId;
            Engine.Instance.Model.MultiCity = response.MultiCity;
            Engine.Instance.Model.SelectedCityId = response.SelectedCityId;

            // The client id is persisted on its own right away, apart from the full model save
            // done by ModelCache.SaveModel.
            ModelCache.SaveClientId();

		    // A blank keychain id from the server keeps any existing value and skips the save.
		    if (! string.IsNullOrWhiteSpace(response.DeviceIdKeychain))
		    {
                Engine.Instance.Model.DeviceIdKeychain = response.DeviceIdKeychain;
                ModelCache.SaveDeviceIdKeychain();
		    }

            // Language is asked first, city only when language is not, and otherwise the normal
            // first-launch tasks are scheduled.
            if (Engine.Instance.Model.ShouldAskLanguage())
            {
                Engine.ScheduleDownloadAvailableLanguagesTaskFirstLaunch();
            }
            else if (Engine.Instance.Model.ShouldAskCity())
            {
                Engine.ScheduleDownloadAvailableCitiesTaskFirstLaunch();
            }
            else
            {
                Engine.ScheduleFirstLaunchNecessaryTasks();
            }
        }
	}
}
