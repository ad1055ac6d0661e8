/*
 * Drops expired cards from the model and then asks the frontend to redraw the main screen, so the
 * redraw runs on the already filtered card list.
 */
using System;

using BackendLibrary.Backend.Utils;

using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Backend.Exceptions;

namespace BackendLibrary.Backend.TasksFolder
{
    public class RefreshMainScreenTask : Task
    {
        public RefreshMainScreenTask(Action successContinuationAction = null, Action failContinuationAction = null)
            : base("RefreshMainScreenTask", false, successContinuationAction, failContinuationAction)
        {
        }

        public override void ExecuteTask()
        {
            EngineUtils.FilterExpiredCards();

            LpBackend.Instance.Frontend.UpdateMainScreen();
        }
    }
}
