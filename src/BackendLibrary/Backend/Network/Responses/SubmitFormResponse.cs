namespace BackendLibrary.Backend.Network.Responses
{
	/// <summary>
	/// Answer to submit-form.
	/// </summary>
	public class SubmitFormResponse : Response
	{
		public bool Success { get; set; }
		public string ResultText { get; set; }
	}
}
