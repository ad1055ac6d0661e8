/*
 * Tells the engine that loading is complete and then signals a partner-info change through the
 * backend, in that order. The task is always necessary.
 */
using BackendLibrary.Backend.EngineFolder;

namespace BackendLibrary.Backend.TasksFolder
{
	public class EngineLoadingFinishedTask : Task
	{
		public EngineLoadingFinishedTask(System.Action successContinuationAction = null,
		                                 System.Action failContinuationAction = null) : base(
			"EngineLoadingFinishedTask", true, successContinuationAction, failContinuationAction)
		{
		}

		public override void ExecuteTask()
		{
			Engine.Instance.OnLoadingCompleted ();
			LpBackend.Instance.OnPartnerInfoChanged ();
		}
	}
}
