namespace BackendLibrary.Backend.ModelFolder.Cards.Coupons
{
	/// <summary>An offer card; WasUsedInMessageWithCard marks one that a server message pointed to.</summary>
	public class Coupon : Card
	{
		public bool WasUsedInMessageWithCard { get; set; }
	}
}
