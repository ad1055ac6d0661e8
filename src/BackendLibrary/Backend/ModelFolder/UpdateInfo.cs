namespace BackendLibrary.Backend.ModelFolder
{
	/// <summary>A newer app version announced by sync; Force means the old one may no longer be used.</summary>
	public class UpdateInfo
	{
		public string UpdateUrl { get; set; }
		public bool Force { get; set; }
		public string Version { get; set; }
	}
}
