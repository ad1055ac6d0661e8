namespace BackendLibrary.Backend.ModelFolder.Cards.Coupons
{
	/// <summary>A present the user redeems, for Price points when Price is above 0.</summary>
	public class Present : Card
	{
		public int Price { get; set; }
		public bool IsRemote { get; set; }
		public bool FromMenu { get; set; }
		public string DigitalValidationCode { get; set; }

		public bool IsCardFromMenu()
		{
			return FromMenu;
		}

		public bool IsCardForPoints()
		{
			return Price > 0;
		}

		public int GetPrice()
		{
			return Price;
		}
	}
}
