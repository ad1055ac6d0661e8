/*
 * Maps a sync answer to a SyncResponse. Scalar state comes from root attributes. Card and section
 * changes come from cards and sections groups told apart by their list attribute. The special
 * cards come from a card child inside their named elements, and messages, image servers, pending
 * responses and entered answers come from repeated root children. Optional parts stay null when
 * their element is absent.
 */
using System.Linq;
using System.Xml.Linq;
using BackendLibrary.Backend.ModelFolder;
using BackendLibrary.Backend.ModelFolder.Cards.LoyaltyCards;
using BackendLibrary.Backend.ModelFolder.Internal;
using BackendLibrary.Backend.Network.Responses;
using BackendLibrary.LogFolder;

namespace BackendLibrary.Backend.Network.ResponseParsers
{
	/// <summary>
	/// Reads a "sync" answer.
	/// </summary>
	public class SyncResponseParser : ResponseParser
	{
		public SyncResponseParser(string xml)
			: base(xml)
		{
		}

		/// <summary>
		/// Only card and section lists are grouped; every other repeated item is a direct child of
		/// the root.
		/// </summary>
		protected override Response Read(XElement root)
		{
			// When absent, InviteFriendPromoCode stays null rather than holding an empty code.
			var invite = root.Element("invite-promo-code");
			// UpdateInfo is likewise null when there is no update element.
			var update = root.Element("update");
			// Absent numeric attributes give 0, so wipe and log-level then cast to the enum value
			// 0. The casts accept any integer, even one with no named member. A bonus-card holding
			// a card of another kind gives null through the as cast. Features is null without a
			// features element, while every other list is empty rather than null.
			return new SyncResponse
			{
				CurrentServerTimestamp = root.Long("server-time"),
				Wipe = (Wipe)root.Int("wipe"),
				LogLevel = (LogLevel)root.Int("log-level"),
				PointsAmount = root.Int("points"),
				StartPresentId = root.Int("start-present-id"),
				CanUseStartPresentNow = root.Bool("can-use-start-present"),
				CantUseStartPresentReason = root.Str("cant-use-start-present-reason"),
				UserValidatedPresent = root.Bool("user-validated-present"),
				UserValidatedBonusCard = root.Bool("user-validated-bonus-card"),
				AskToLeaveMarketFeedback = root.Bool("ask-market-feedback"),
				SubscriptionToPush = root.Bool("push"),
				PromoCodeEnabled = root.Bool("promo-code-enabled"),
				TextToAskPromoCode = root.Str("text-ask-promo-code"),
				TextDoYouHavePromoCode = root.Str("text-have-promo-code"),
				NeedToUpdateTexts = root.Bool("update-texts"),
				NeedToUpdatePartnerInfo = root.Bool("update-partner-info"),
				NeedToUpdateMenu = root.Bool("update-menu"),
				WindowsPhoneFixedSectionId = root.Int("wp-section"),
				OffersSectionId = root.Int("offers-section"),
				PresentsSecionId = root.Int("presents-section"),
				ShownAddCards = root.Cards("shown-add"),
				ShownRemoveCards = root.Cards("shown-remove"),
				ShownUpdateCards = root.Cards("shown-update"),
				HiddenAddCards = root.Cards("hidden-add"),
				HiddenRemoveCards = root.Cards("hidden-remove"),
				HiddenUpdateCards = root.Cards("hidden-update"),
				FromHiddenToShownCards = root.Cards("hidden-to-shown"),
				FromShownToHiddenCards = root.Cards("shown-to-hidden"),
				BonusCard = root.Element("bonus-card")?.Element("card")?.ToCard() as BonusCard,
				DiscountCard = root.Element("discount-card")?.Element("card")?.ToCard(),
				PayWithPointsCard = root.Element("pay-with-points-card")?.Element("card")?.ToCard(),
				SectionsToAdd = root.Sections("add"),
				SectionsToRemove = root.Sections("remove"),
				SectionsToUpdate = root.Sections("update"),
				Messages = root.Elements("message").Select(ParseHelper.ToMessage).ToList(),
				Features = root.Element("features")?.Elements("feature").Select(f => f.Str("name")).ToList(),
				ImageServers = root.Elements("image-server")
					.Select(s => new ImageServer { Url = s.Str("url"), Priority = s.Int("priority") }).ToList(),
				PendingResponses = root.Elements("pending-response")
					.Select(p => new PendingResponse { PendingId = p.Long("id"), Status = p.Str("status") }).ToList(),
				EnteredAnswers = root.Elements("entered-answer")
					.Select(a => new EnteredAnswer { QuestionId = a.Int("question-id"), Answer = a.Value }).ToList(),
				InviteFriendPromoCode = invite == null ? null : new InviteFriendPromoCode(invite.Str("code"), invite.Long("expires")),
				PhoneConfirmation = root.Element("phone-confirmation").ToPhoneConfirmation(),
				UpdateInfo = update == null ? null
					: new UpdateInfo { UpdateUrl = update.Str("url"), Force = update.Bool("force"), Version = update.Str("version") }
			};
		}
	}
}
