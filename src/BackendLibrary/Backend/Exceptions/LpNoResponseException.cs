using System;

namespace BackendLibrary.Backend.Exceptions
{
	/// <summary>
	/// The server gave no usable answer (no connection, timeout, empty reply).
	/// </summary>
	public class LpNoResponseException : Exception
	{
		public LpNoResponseException() : base("No response from server")
		{
		}

		public LpNoResponseException(string message, Exception innerException) : base(message, innerException)
		{
		}
	}
}
