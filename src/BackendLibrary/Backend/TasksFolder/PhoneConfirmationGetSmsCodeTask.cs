/*
 * Asks the server to send a confirmation SMS to the given phone number; PhoneConfirmationFinalTask
 * later submits the code. ExecuteTask posts to request-phone-confirmation-sms-code. It throws on
 * an empty upload, a null reply or an unexpected reply type. The parsed status is applied under
 * Model.Lock, though no branch writes to the model; each branch only drives the UI.
 */
using System;
using BackendLibrary.Backend.Exceptions;
using BackendLibrary.Backend.Network.Responses;
using BackendLibrary.Backend.EngineFolder.Network;
using BackendLibrary.Backend.Utils.Messages;
using BackendLibrary.Utils.i18n;
using BackendLibrary.Backend.Network.Requests;
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Backend.ModelFolder;

namespace BackendLibrary.Backend.TasksFolder
{
	public class PhoneConfirmationGetSmsCodeTask : Task
	{
		private readonly string _phone;

		public PhoneConfirmationGetSmsCodeTask(string phone, bool isNecessaryTask = false, Action successContinuationAction = null, Action failContinuationAction = null)
			: base("PhoneConfirmationGetSmsCodeTask", isNecessaryTask, successContinuationAction, failContinuationAction)
		{
			_phone = phone;
		}

		public override void ExecuteTask()
		{
			// Send request.
			PhoneConfirmationSmsCodeRequest request = new PhoneConfirmationSmsCodeRequest(_phone);
			var uploadString = request.GenerateRequestAndCatchExceptions();
			if (string.IsNullOrWhiteSpace(uploadString))
			{
				throw new LpEmptyRequestException();
			}
			var response = ServerRequester.SendPostRequest(uploadString, "request-phone-confirmation-sms-code").Result;
			if (response == null)
			{
				throw new LpNoResponseException();
			}

			// Parse Response.
			if (!(response is PhoneConfirmationGetSmsCodeResponse))
			{
				throw new LpUnexpectedResponseException(response);
			}

			lock (Model.Lock)
			{
				ApplyResponseToModel(response as PhoneConfirmationGetSmsCodeResponse);
			}
		}

		private void ApplyResponseToModel(PhoneConfirmationGetSmsCodeResponse response)
		{
			// A status outside these three produces no screen, no message and no exception.
			switch (response.ConfirmationStatus)
			{
				case "accepted": // Код подтверждения отправлен на номер.
					// On acceptance only the code-entry screen opens; nothing about the requested
					// phone is stored.
					LpBackend.Instance.Frontend.ShowPhoneConfirmationEnterCodeScreen();
					break;
                case "use-techsupport": // Телефон подтвержден, но на счету нет баллов. Обратитесь в техподдержку.
                    ApplicationMessage.CreatePhoneConfirmationTechsupportMessage();
					break;
				case "phone-exists": // Данный телефонный номер уже был подтвержден на одном из аккаунтов в программе. Рекомендуем вам объединить эти аккаунты.
					ApplicationMessage.CreatePhoneConfirmationPhoneExistsMessage();
					break;
			}
		}

	}
}
