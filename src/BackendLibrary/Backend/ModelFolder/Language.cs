namespace BackendLibrary.Backend.ModelFolder
{
	/// <summary>A language the server has texts for.</summary>
	public class Language
	{
		public int Id { get; set; }
		public string Name { get; set; }
	}
}
