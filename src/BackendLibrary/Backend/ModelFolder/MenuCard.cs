namespace BackendLibrary.Backend.ModelFolder
{
	/// <summary>One entry of the delivery menu; Count is how many the user put in the cart.</summary>
	public class MenuCard
	{
		public int Id { get; set; }
		public string Title { get; set; }
		public MenuCardType MenuCardType { get; set; }
		public int Price { get; set; }
		public int Count { get; set; }
	}
}
