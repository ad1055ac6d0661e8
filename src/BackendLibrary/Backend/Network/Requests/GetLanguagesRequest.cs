namespace BackendLibrary.Backend.Network.Requests
{
	/// <summary>
	/// Asks for the languages the partner offers.
	/// </summary>
	public class GetLanguagesRequest : Request
	{
		public GetLanguagesRequest()
			: base(GetMethodName())
		{
		}

		public static string GetMethodName() => "get-languages";
	}
}
