namespace BackendLibrary.Backend.Network.Requests
{
	/// <summary>
	/// Asks for a Best2Pay payment token.
	/// </summary>
	public class GetBest2PayTokenRequest : Request
	{
		public GetBest2PayTokenRequest()
			: base(GetMethodName())
		{
		}

		public static string GetMethodName() => "get-best2pay-token";
	}
}
