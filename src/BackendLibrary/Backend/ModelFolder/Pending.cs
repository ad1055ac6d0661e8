namespace BackendLibrary.Backend.ModelFolder
{
	/// <summary>
	/// A user action waiting to be sent by sync: a sum entered for a card ("sum") or a present
	/// redeemed ("redeem").
	/// </summary>
	public class Pending
	{
		public long Id { get; set; }
		public string Type { get; set; }
		public int CardId { get; set; }
		public decimal Sum { get; set; }
		public long Timestamp { get; set; }
	}
}
