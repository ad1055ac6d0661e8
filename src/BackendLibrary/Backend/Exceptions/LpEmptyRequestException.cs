using System;

namespace BackendLibrary.Backend.Exceptions
{
	/// <summary>
	/// A request could not be built, so nothing was sent.
	/// </summary>
	public class LpEmptyRequestException : Exception
	{
		public LpEmptyRequestException() : base("Request could not be generated")
		{
		}
	}
}
