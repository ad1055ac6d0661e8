namespace BackendLibrary.Backend.ModelFolder
{
	/// <summary>A section inside a parent section; its header image is shown only when NeedToShowImage.</summary>
	public class ChildSection : Section
	{
		public int ParentId { get; set; }
		public bool NeedToShowImage { get; set; }
	}
}
