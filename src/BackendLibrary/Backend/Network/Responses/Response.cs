namespace BackendLibrary.Backend.Network.Responses
{
	/// <summary>
	/// A parsed server answer; answers that carry no data (change-city, log, error) are plain Responses.
	/// </summary>
	public class Response;
}
