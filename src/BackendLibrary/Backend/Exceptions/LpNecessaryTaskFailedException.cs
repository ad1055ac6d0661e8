using System;

namespace BackendLibrary.Backend.Exceptions
{
	/// <summary>
	/// A task of the launch found data it cannot go on with.
	/// </summary>
	public class LpNecessaryTaskFailedException : Exception
	{
		public LpNecessaryTaskFailedException(string message) : base(message)
		{
		}
	}
}
