namespace BackendLibrary.Backend.ModelFolder
{
	/// <summary>Whether the user's phone is confirmed, and whether the partner requires it.</summary>
	public class PhoneConfirmation
	{
		public bool IsConfirmed { get; set; }
		public string Phone { get; set; }
		public bool Required { get; set; }
	}
}
