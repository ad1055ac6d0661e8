using System;
using BackendLibrary.Backend.Network.Responses;

namespace BackendLibrary.Backend.Exceptions
{
	/// <summary>
	/// The server answered with a response of another type than the request expects.
	/// </summary>
	public class LpUnexpectedResponseException : Exception
	{
		public LpUnexpectedResponseException(Response response)
			: base("Unexpected response: " + (response == null ? "null" : response.GetType().Name))
		{
		}

		public LpUnexpectedResponseException(string message) : base(message)
		{
		}
	}
}
