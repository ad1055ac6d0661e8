namespace BackendLibrary.Backend.Network.Requests
{
	/// <summary>
	/// Asks for the cities the partner serves.
	/// </summary>
	public class GetCitiesRequest : Request
	{
		public GetCitiesRequest()
			: base(GetMethodName())
		{
		}

		public static string GetMethodName() => "get-cities";
	}
}
