namespace BackendLibrary.Backend.Network.Requests
{
	/// <summary>
	/// Asks for the interface texts in the selected language.
	/// </summary>
	public class GetI18NRequest : Request
	{
		public GetI18NRequest()
			: base(GetMethodName())
		{
		}

		public static string GetMethodName() => "get-i18n";
	}
}
