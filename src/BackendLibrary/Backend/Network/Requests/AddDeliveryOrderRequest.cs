using System.Linq;
using System.Xml.Linq;
using BackendLibrary.Backend.ModelFolder;

namespace BackendLibrary.Backend.Network.Requests
{
	/// <summary>
	/// Sends the menu cart as an order with the answers of the chosen delivery or pick-up form.
	/// </summary>
	public class AddDeliveryOrderRequest : Request
	{
		public AddDeliveryOrderRequest()
			: base("add-delivery-order")
		{
		}

		protected override XElement Build()
		{
			var menu = Model.Menu;
			var questions = menu.Type == Menu.DeliveryType.Delivery ? menu.DeliveryQuestions : menu.PickUpFormQuestions;
			return With(base.Build(),
				Attr("delivery-type", menu.Type),
				menu.Cart?.Select(i => new XElement("item", Attr("id", i.Id), Attr("count", i.Count))),
				Answers(questions));
		}
	}
}
