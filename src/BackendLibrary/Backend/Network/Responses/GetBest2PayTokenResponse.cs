namespace BackendLibrary.Backend.Network.Responses
{
	/// <summary>
	/// Answer to get-best2pay-token.
	/// </summary>
	public class GetBest2PayTokenResponse : Response
	{
		public string Token { get; set; }
	}
}
