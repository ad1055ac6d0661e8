using System;

namespace BackendLibrary.Backend.TasksFolder
{
	/// <summary>
	/// A unit of the engine's work. ExecuteTask throws on failure; then the fail action runs,
	/// otherwise the success action. A necessary task belongs to the launch.
	/// </summary>
	public abstract class Task
	{
		protected Task(string name, bool isNecessaryTask, Action successContinuationAction, Action failContinuationAction)
		{
			Name = name;
			IsNecessaryTask = isNecessaryTask;
			SuccessContinuationAction = successContinuationAction;
			FailContinuationAction = failContinuationAction;
		}

		public string Name { get; }

		public bool IsNecessaryTask { get; }

		public Action SuccessContinuationAction { get; set; }

		public Action FailContinuationAction { get; set; }

		public abstract void ExecuteTask();

		public override string ToString()
		{
			return Name;
		}
	}
}
