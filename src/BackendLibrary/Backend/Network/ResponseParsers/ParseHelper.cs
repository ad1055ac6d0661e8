/*
 * Extension helpers shared by every response parser. The scalar readers turn attributes into typed
 * values using the invariant culture. ToCard, ToSection, ToQuestion and ToMessage build model
 * objects from elements, choosing the subtype from attributes. Cards and Sections collect children
 * of the grouping elements whose list attribute matches, so SyncResponseParser can read several
 * change lists from one root.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using BackendLibrary.Backend.ModelFolder;
using BackendLibrary.Backend.ModelFolder.Cards;
using BackendLibrary.Backend.ModelFolder.Cards.Coupons;
using BackendLibrary.Backend.ModelFolder.Cards.LoyaltyCards;
using BackendLibrary.Backend.ModelFolder.Questions;
using BackendLibrary.Backend.Utils.Messages;
using BackendLibrary.UtilsFolder;

namespace BackendLibrary.Backend.Network.ResponseParsers
{
	/// <summary>
	/// Reads attributes and the shared elements (card, section, question, message) of responses.
	/// A missing attribute gives the type's default; a malformed one throws.
	/// </summary>
	internal static class ParseHelper
	{
		/// <summary>
		/// Returns null both when the attribute is missing and when the element has no such name,
		/// never an empty string for absence.
		/// </summary>
		public static string Str(this XElement e, string name) => e.Attribute(name)?.Value;

		/// <summary>
		/// The invariant culture makes numbers read the same on any device locale. Example: "42"
		/// gives 42 and absence gives 0, while an empty string or "4.5" throws FormatException.
		/// </summary>
		public static int Int(this XElement e, string name) => e.Str(name) is string s ? int.Parse(s, CultureInfo.InvariantCulture) : 0;

		public static long Long(this XElement e, string name) => e.Str(name) is string s ? long.Parse(s, CultureInfo.InvariantCulture) : 0;

		public static decimal Decimal(this XElement e, string name) => e.Str(name) is string s ? decimal.Parse(s, CultureInfo.InvariantCulture) : 0;

		public static double Double(this XElement e, string name) => e.Str(name) is string s ? double.Parse(s, CultureInfo.InvariantCulture) : 0;

		/// <summary>
		/// Never throws. "1", "true" and "TRUE" give true; anything else, including "0", "yes" or
		/// absence, gives false.
		/// </summary>
		public static bool Bool(this XElement e, string name) => e.Str(name) is string s && (s == "1" || s.Equals("true", StringComparison.OrdinalIgnoreCase));

		/// <summary>
		/// Matching is case-insensitive, and Enum.Parse also accepts numeric strings. An unknown
		/// name throws; only absence yields the absent value.
		/// </summary>
		public static T EnumValue<T>(this XElement e, string name, T absent) where T : struct, Enum => e.Str(name) is string s ? Enum.Parse<T>(s, true) : absent;

		/// <summary>
		/// The kind attribute picks the subtype and fills its own fields. A missing or unknown kind
		/// gives a plain Card. The shared fields are set afterwards, the same way for every kind.
		/// </summary>
		public static Card ToCard(this XElement e)
		{
			int id = e.Int("id");
			Card card = e.Str("kind") switch
			{
				"coupon" => new Coupon(),
				"present" => new Present
				{
					Price = e.Int("price"),
					IsRemote = e.Bool("remote"),
					FromMenu = e.Bool("from-menu"),
					DigitalValidationCode = e.Str("validation-code")
				},
				"bonus" => new BonusCard { Rate = e.Double("rate") },
				"sms" => new PayBySmsCard
				{
					SmsNumber = e.Str("sms-number"),
					SmsPaymentDetails = e.Str("sms-details"),
					PaymentButtonText = e.Str("payment-button")
				},
				"form" => new FormCard { Questions = e.Questions("question") },
				_ => new Card()
			};
			card.Id = id;
			card.Title = e.Str("title");
			card.Description = e.Str("description");
			card.SectionId = e.Int("section-id");
			card.Order = e.Int("order");
			card.ExpirationTimestamp = e.Long("expires");
			// The file name comes from the id, for example id 7 gives card_7.png. Bonus cards get
			// a different image kind from all other cards.
			card.PreviewImage = new LPImage
			{
				Url = e.Str("preview-url"),
				Name = "card_" + id + ".png",
				Kind = card is BonusCard ? ImageKind.LoyaltyCardPreview : ImageKind.Preview
			};
			return card;
		}

		/// <summary>
		/// The cards of every &lt;cards list="..."&gt; child with that list name.
		/// </summary>
		public static List<Card> Cards(this XElement root, string list) =>
			root.Elements("cards").Where(c => c.Str("list") == list).SelectMany(c => c.Elements("card")).Select(ToCard).ToList();

		/// <summary>
		/// A positive parent-id makes a ChildSection; 0, absent or negative makes a top-level
		/// Section. The header image kind follows the same test.
		/// </summary>
		public static Section ToSection(this XElement e)
		{
			int id = e.Int("id");
			int parentId = e.Int("parent-id");
			Section section = parentId > 0
				? new ChildSection { ParentId = parentId, NeedToShowImage = e.Bool("show-image") }
				: new Section();
			section.Id = id;
			section.Title = e.Str("title");
			section.Order = e.Int("order");
			section.HeaderImage = new LPImage
			{
				Url = e.Str("header-url"),
				Name = "section_" + id + ".png",
				Kind = parentId > 0 ? ImageKind.ChildSectionHeader : ImageKind.ParentSectionHeader
			};
			return section;
		}

		/// <summary>
		/// The sections of every &lt;sections list="..."&gt; child with that list name.
		/// </summary>
		public static List<Section> Sections(this XElement root, string list) =>
			root.Elements("sections").Where(s => s.Str("list") == list).SelectMany(s => s.Elements("section")).Select(ToSection).ToList();

		/// <summary>
		/// A missing type attribute defaults to QuestionType.EditText.
		/// </summary>
		public static Question ToQuestion(this XElement e) => new Question
		{
			Id = e.Int("id"),
			Type = e.EnumValue("type", QuestionType.EditText),
			Text = e.Str("text"),
			Hint = e.Str("hint")
		};

		/// <summary>
		/// The questions in the children of that element name.
		/// </summary>
		public static List<Question> Questions(this XElement e, string name) => e.Elements(name).Select(ToQuestion).ToList();

		/// <summary>
		/// The logic type defaults by card-id: a positive card-id gives ServerTextWithCard,
		/// otherwise ServerText. An explicit logic-type attribute overrides both. Text is the
		/// element's full text content, including text of any nested elements.
		/// </summary>
		public static ServerMessage ToMessage(this XElement e)
		{
			int cardId = e.Int("card-id");
			return new ServerMessage
			{
				Id = e.Long("id"),
				LogicType = e.EnumValue("logic-type", cardId > 0 ? MessageLogicType.ServerTextWithCard : MessageLogicType.ServerText),
				Text = e.Value,
				CardId = cardId,
				Points = e.Int("points")
			};
		}

		/// <summary>
		/// Null when the element is absent.
		/// </summary>
		public static PhoneConfirmation ToPhoneConfirmation(this XElement e) => e == null ? null : new PhoneConfirmation
		{
			IsConfirmed = e.Bool("confirmed"),
			Phone = e.Str("phone"),
			Required = e.Bool("required")
		};
	}
}
