/*
 * A necessary task whose ExecuteTask does nothing. It carries only its name, its necessary flag
 * and its continuation actions.
 */
using System;

namespace BackendLibrary.Backend.TasksFolder
{
	public class WorkerDestroyTask : Task
	{
		public WorkerDestroyTask(Action successContinuationAction = null, Action failContinuationAction = null)
			: base("WorkerDestroyTask", true, successContinuationAction, failContinuationAction) {}

		public override void ExecuteTask() {}
	}
}
