namespace BackendLibrary.Backend.Network.Requests
{
	/// <summary>
	/// Asks for the partner's details and profile questions.
	/// </summary>
	public class GetPartnerInfoRequest : Request
	{
		public GetPartnerInfoRequest()
			: base(GetMethodName())
		{
		}

		public static string GetMethodName() => "get-partner-info";
	}
}
