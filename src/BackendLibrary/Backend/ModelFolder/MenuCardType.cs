namespace BackendLibrary.Backend.ModelFolder
{
	/// <summary>Kind of a menu entry.</summary>
	public enum MenuCardType
	{
		Category,
		MenuItem,
		Present
	}
}
