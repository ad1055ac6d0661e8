/*
 * Sends the SMS confirmation code the user entered and reacts to the server's verdict. ExecuteTask
 * posts the code to confirm-phone. It throws on an empty upload, a null reply or a reply that is
 * not a ConfirmPhoneResponse, then applies the result while holding Model.Lock. Only the accepted
 * status changes the model; the other two known statuses just raise messages.
 */
using System;
using BackendLibrary.Backend.Exceptions;
using BackendLibrary.Backend.Network.Requests;
using BackendLibrary.Backend.Network.Responses;
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Backend.EngineFolder.Network;
using BackendLibrary.Backend.Utils.Messages;
using BackendLibrary.Utils.i18n;
using BackendLibrary.Backend.ModelFolder;

namespace BackendLibrary.Backend.TasksFolder
{
	public class PhoneConfirmationFinalTask : Task
	{
		private readonly string _code;

		public PhoneConfirmationFinalTask(string code, bool isNecessaryTask = false, Action successContinuationAction = null, Action failContinuationAction = null)
			: base("PhoneConfirmationFinalTask", isNecessaryTask, successContinuationAction, failContinuationAction)
		{
			_code = code;
		}

		public override void ExecuteTask()
		{
			// Send request.
			ConfirmPhoneRequest request = new ConfirmPhoneRequest(_code);
			var uploadString = request.GenerateRequestAndCatchExceptions();
			if (string.IsNullOrWhiteSpace(uploadString))
			{
				throw new LpEmptyRequestException();
			}
			var response = ServerRequester.SendPostRequest(uploadString, "confirm-phone").Result;
			if (response == null)
			{
				throw new LpNoResponseException();
			}

			// Parse response.
			if (!(response is ConfirmPhoneResponse))
			{
				throw new LpUnexpectedResponseException(response);
			}

			lock (Model.Lock)
			{
				ApplyResponseToModel(response as ConfirmPhoneResponse);
			}
		}

		private void ApplyResponseToModel(ConfirmPhoneResponse response)
		{
			// Any status other than the three listed is ignored, with no message and no exception.
			switch (response.ConfirmationStatus)
			{
				case "accepted": // Поздравляем! Телефонный номер подтвержден.
					// The confirmed flag is set and a save is scheduled before the app navigates
					// away from the loading screen and shows the thank-you popup.
					Engine.Instance.Model.PhoneConfirmation.IsConfirmed = true;
					Engine.ScheduleSaveModelImmediately();
				    EngineUtils.NavigateFromLoadingScreen();
					LpBackend.Instance.Frontend.ShowPopup(I18N.THANKS_PHONE_CONFIRMED);
					break;
				case "use-techsupport": // Телефон подтвержден, но на счету нет баллов. Обратитесь в техподдержку.
					ApplicationMessage.CreatePhoneConfirmationTechsupportMessage();
					break;
				case "rejected": // Вы ввели неверный код подтверждения.
					ApplicationMessage.WrongPhoneConfirmationSmsCode();
					break;
			}
		}

	}
}
