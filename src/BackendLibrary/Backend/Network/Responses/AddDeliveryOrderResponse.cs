namespace BackendLibrary.Backend.Network.Responses
{
	/// <summary>
	/// Answer to add-delivery-order.
	/// </summary>
	public class AddDeliveryOrderResponse : Response
	{
		public bool Accepted { get; set; }
		public string ResultText { get; set; }
	}
}
