/*
 * Registers a non-necessary task named SendBlackBoxTask whose execution performs no work.
 */
using System;

namespace BackendLibrary.Backend.TasksFolder
{
	public class SendBlackBoxTask : Task
	{
		public SendBlackBoxTask(Action successContinuationAction = null, Action failContinuationAction = null)
			: base("SendBlackBoxTask", false, successContinuationAction, failContinuationAction)
		{
		}

		public override void ExecuteTask()
		{
		}
    }
}
