namespace BackendLibrary.Backend.Network.Responses
{
	/// <summary>
	/// The server accepted the city change.
	/// </summary>
	public class ChangeCityResponse : Response;
}
