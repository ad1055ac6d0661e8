/*
 * Uploads cached debug log boxes to the server one box at a time, and does nothing when there is
 * no internet connection. A box is deleted from the cache only after the server returns a response
 * for it. A box whose upload got no response therefore stays for a later run.
 */
using System;
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Backend.EngineFolder.Network;
using BackendLibrary.Backend.Network.Requests;
using BackendLibrary.UtilsFolder;
using BackendLibrary.LogFolder;

namespace BackendLibrary.Backend.TasksFolder
{
	public class SendLowLevelLogsTask : Task
	{
		public SendLowLevelLogsTask(bool isNecessaryTask = false, Action successContinuationAction = null,
		                   Action failContinuationAction = null) : base("SendLowLevelLogsTask", isNecessaryTask,
			successContinuationAction, failContinuationAction) 
		{ }
		public override void ExecuteTask()
		{
			if(Engine.NetworkState == EngineFolder.Network.NetworkState.NoInternetConnection)
			{
				return;
			}

			var numbersList=LpLogger.CachedDebugLogs.GetFullBoxNumbers();

			foreach (var number in numbersList)
			{
				var logs=LpLogger.CachedDebugLogs.LoadFromCacheBox(number);

				if (logs == null || logs.Length==0)
				{
					LpLogger.CachedDebugLogs.DeleteCacheBox(number);
					return;
				}
				LogRequest request = new LogRequest (logs, null,
													 Engine.Instance.Model.ClientId);

				var requestXml = request.GenerateRequestAndCatchExceptions();

				if (string.IsNullOrWhiteSpace(requestXml))
				{
					// An empty request ends the whole run, leaving this box and any later ones in
					// the cache.
					return;
				}

                var response = ServerRequester.SendPostRequest(requestXml,
                                                               LogRequest.GetMethodName())
                                               .Result;

                // Any non-null response counts as delivered; unlike the other tasks, its type is
                // not checked.
                if (response != null) {
					LpLogger.CachedDebugLogs.DeleteCacheBox (number);
				}
			}
		}	   
	}
}
