/*
 * Builds a Menu from the menu child of a sync-menu answer: form texts, delivery and pick-up
 * questions, and menu items. Each item has an id, title, price and type, and the type defaults to
 * MenuItem when absent. The cart always starts as a new empty list, whatever was there before.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using BackendLibrary.Backend.ModelFolder;
using BackendLibrary.Backend.Network.Responses;

namespace BackendLibrary.Backend.Network.ResponseParsers
{
	/// <summary>
	/// Reads a "sync-menu" answer into a Menu with an empty cart.
	/// </summary>
	public class SyncMenuResponseParser : ResponseParser
	{
		public SyncMenuResponseParser(string xml)
			: base(xml)
		{
		}

		protected override Response Read(XElement root)
		{
			// Every value below is read from this child, not from the root itself.
			var menu = root.Element("menu");
			return new SyncMenuResponse
			{
				Menu = new Menu
				{
					DeliveryFormText = menu.Str("delivery-form-text"),
					PickUpFormText = menu.Str("pickup-form-text"),
					DeliveryQuestions = menu.Questions("delivery-question"),
					PickUpFormQuestions = menu.Questions("pickup-question"),
					Cart = new List<MenuCard>(),
					Items = menu.Elements("item").Select(i => new MenuCard
					{
						Id = i.Int("id"),
						Title = i.Str("title"),
						MenuCardType = i.EnumValue("type", MenuCardType.MenuItem),
						Price = i.Int("price")
					}).ToList()
				}
			};
		}
	}
}
