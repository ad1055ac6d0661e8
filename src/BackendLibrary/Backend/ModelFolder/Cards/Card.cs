/*
 * Base type of every wallet card. System.Text.Json writes a discriminator (card, coupon, present,
 * bonus, sms or form) for it. A cached model then reloads each card as its own subclass rather
 * than as a plain Card.
 */
using System.Text.Json.Serialization;
using BackendLibrary.Backend.ModelFolder.Cards.Coupons;
using BackendLibrary.Backend.ModelFolder.Cards.LoyaltyCards;
using BackendLibrary.UtilsFolder;

namespace BackendLibrary.Backend.ModelFolder.Cards
{
	/// <summary>A card of the user's wallet; ExpirationTimestamp is Unix ms, 0 = never expires.</summary>
	[JsonPolymorphic]
	[JsonDerivedType(typeof(Card), "card")]
	[JsonDerivedType(typeof(Coupon), "coupon")]
	[JsonDerivedType(typeof(Present), "present")]
	[JsonDerivedType(typeof(BonusCard), "bonus")]
	[JsonDerivedType(typeof(PayBySmsCard), "sms")]
	[JsonDerivedType(typeof(FormCard), "form")]
	public class Card
	{
		/// <summary>
		/// Model finds, replaces, moves and removes cards by this Id. If an Id appears twice in a
		/// list, only the first match is touched.
		/// </summary>
		public int Id { get; set; }
		public string Title { get; set; }
		public string Description { get; set; }
		public int SectionId { get; set; }
		public int Order { get; set; }
		public long ExpirationTimestamp { get; set; }
		/// <summary>
		/// ParseHelper.ToCard always sets this and names it "card_" plus the Id plus ".png".
		/// Model.KeepLoadedImage compares its Url to decide whether loaded bytes carry over.
		/// </summary>
		public LPImage PreviewImage { get; set; }
	}
}
