using System;

namespace BackendLibrary.Backend.Exceptions
{
	/// <summary>
	/// The server answered with an HTTP error status.
	/// </summary>
	public class LpErrorResponseStatusException : Exception
	{
		public LpErrorResponseStatusException() : base("Error status in server response")
		{
		}
	}
}
