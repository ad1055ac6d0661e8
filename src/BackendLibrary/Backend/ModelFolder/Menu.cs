using System.Collections.Generic;
using BackendLibrary.Backend.ModelFolder.Questions;

namespace BackendLibrary.Backend.ModelFolder
{
	/// <summary>The partner's delivery menu, the user's cart and the two order forms.</summary>
	public class Menu
	{
		/// <summary>How the order reaches the user.</summary>
		public enum DeliveryType
		{
			Delivery,
			PickUp
		}

		public DeliveryType Type { get; set; }
		public List<Question> DeliveryQuestions { get; set; } = new List<Question>();
		public string DeliveryFormText { get; set; }
		public List<Question> PickUpFormQuestions { get; set; } = new List<Question>();
		public string PickUpFormText { get; set; }
		public List<MenuCard> Items { get; set; } = new List<MenuCard>();
		public List<MenuCard> Cart { get; set; } = new List<MenuCard>();

		/// <summary>The menu entry with that id, or null.</summary>
		public MenuCard FindMenuItemById(int cardId)
		{
			return Items.Find(item => item.Id == cardId);
		}

		/// <summary>Removes the entry from the menu and from the cart.</summary>
		public void RemoveMenuItem(MenuCard menuCard)
		{
			Items.RemoveAll(item => item.Id == menuCard.Id);
			Cart.RemoveAll(item => item.Id == menuCard.Id);
		}

		public void SetDeliveryCartEmpty()
		{
			Cart.Clear();
		}
	}
}
