namespace BackendLibrary.Backend.ModelFolder
{
	/// <summary>A city the partner serves; the user picks one when the partner is multi-city.</summary>
	public class City
	{
		public int Id { get; set; }
		public string Name { get; set; }
	}
}
