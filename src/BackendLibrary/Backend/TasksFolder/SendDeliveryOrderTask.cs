/*
 * Submits the current delivery order to the server and reports the outcome. ExecuteTask posts an
 * AddDeliveryOrderRequest to add-delivery-order and throws on an empty upload, a null reply or a
 * wrong reply type. Then, under Model.Lock, it applies the reply and schedules an immediate model
 * save, whether or not the order was accepted.
 */
using System;
using BackendLibrary.Backend.Utils.Messages;
using BackendLibrary.Backend.ModelFolder;
using BackendLibrary.Backend.Network.Requests;
using BackendLibrary.Backend.Network.Responses;
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Backend.EngineFolder.Network;
using BackendLibrary.Backend.Exceptions;

namespace BackendLibrary.Backend.TasksFolder
{
	public class SendDeliveryOrderTask : Task
	{
		public SendDeliveryOrderTask(Action successContinuationAction = null, Action failContinuationAction = null)
			: base("SendDeliveryOrderTask", false, successContinuationAction, failContinuationAction)
		{
		}

		public override void ExecuteTask()
		{
			// Send request.
			AddDeliveryOrderRequest request = new AddDeliveryOrderRequest();
			var uploadString = request.GenerateRequestAndCatchExceptions();
			if (string.IsNullOrWhiteSpace(uploadString))
			{
				throw new LpEmptyRequestException();
			}
		    var response = ServerRequester.SendPostRequest(uploadString, "add-delivery-order").Result;
			if (response == null)
			{
				throw new LpNoResponseException();
			}

			// Parse Response.
			if (! (response is AddDeliveryOrderResponse))
			{
				throw new LpUnexpectedResponseException(response);
			}

			lock (Model.Lock)
			{
				ApplyResponseToModel(response as AddDeliveryOrderResponse);

                Engine.ScheduleSaveModelImmediately();
            }
		}

        private void ApplyResponseToModel(AddDeliveryOrderResponse response)
		{
			// An accepted order is handed to LpBackend with the server's text; a rejection only
			// shows that text in an OK message with no follow-up action.
			if (response.Accepted)
			{			    
                LpBackend.Instance.OnDeliveryOrderAccepted(response.ResultText);
			}
			else
			{
				ApplicationMessage.CreateOkMessage(MessageLogicType.DeliveryCheckoutResult, response.ResultText, null);
            }
		}
	}
}
