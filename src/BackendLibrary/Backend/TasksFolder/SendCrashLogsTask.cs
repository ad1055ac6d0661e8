/*
 * Uploads the crash logs stored in the cache to the server's log endpoint and deletes them once
 * any reply arrives. Nothing happens when the cache holds no logs or when the request cannot be
 * built. After an upload attempt, with or without a reply, sending of low-level logs is scheduled.
 */
using System;
using BackendLibrary.Backend.Exceptions;
using BackendLibrary.Backend.Network.Requests;
using BackendLibrary.CacheFolder;
using BackendLibrary.LogFolder;
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Backend.EngineFolder.Network;

namespace BackendLibrary.Backend.TasksFolder
{
    public class SendCrashLogsTask : Task
    {
        public SendCrashLogsTask(bool isNecessaryTask = false, Action successContinuationAction = null, Action failContinuationAction = null)
            : base("SendCrashLogsTask", isNecessaryTask, successContinuationAction, failContinuationAction)
        {
        }

        public override void ExecuteTask()
        {
            var logsToSend = CrashlogsCache.LoadCrashLogs();
            if (logsToSend == null || logsToSend.Length == 0)
            {
                return;
            }

            // The first log's client id is used for the whole batch; the current model's id
            // applies only when that one is empty.
            string logClientId = !string.IsNullOrEmpty(logsToSend[0].ClientId) ? logsToSend[0].ClientId
                : Engine.Instance.Model.ClientId;
            LogRequest logRequest = new LogRequest(logsToSend, null, logClientId);
            var request = logRequest.GenerateRequestAndCatchExceptions();
            if (string.IsNullOrWhiteSpace(request))
            {
                return;
            }

            var response = ServerRequester.SendPostRequest(request, "log").Result;
            if (response == null)
            {
                // A null reply keeps the cached logs in place, since they are deleted only in the
                // other branch.
                LpLogger.LOG_E("Response for crashLogs is null");
            }
            else
            {
                CrashlogsCache.DeleteCrashLogs();
                LpLogger.LOG_D("Crash logs were sent successfully");
            }

            Engine.ScheduleSendLowLevelLogs();
        }
    }
}
