/*
 * Holds the client state that is cached as JSON and sent on sync: registration data, settings,
 * sync bookkeeping, points, card lists and sections. Card lists change only through Put and Take,
 * which match by Id. KeepLoadedImage carries preview bytes already in memory into a replacement
 * card with the same image Url, so an update does not drop a loaded picture. The bonus, discount
 * and pay-with-points cards go through Set methods that report whether the card's identity
 * changed. AllCards joins every list into one snapshot, which lookups and the static
 * ApplyEnteredAnswers use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Serialization;
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Backend.ModelFolder.Cards;
using BackendLibrary.Backend.ModelFolder.Cards.Coupons;
using BackendLibrary.Backend.ModelFolder.Cards.LoyaltyCards;
using BackendLibrary.Backend.ModelFolder.Internal;
using BackendLibrary.Backend.Utils.Messages;
using BackendLibrary.LogFolder;
using BackendLibrary.SocialNetworks;

namespace BackendLibrary.Backend.ModelFolder
{
	/// <summary>
	/// Everything the app knows about the user and the partner; ModelCache saves it as JSON.
	/// Change it only under Model.Lock.
	/// </summary>
	public class Model
	{
		/// <summary>
		/// Static, so one lock object guards every Model instance. No method in this class takes
		/// it, so callers must hold it themselves around changes.
		/// </summary>
		public static object Lock { get; } = new object();

		// Registration and settings.
		public string ClientId { get; set; }
		public long PublicId { get; set; }
		/// <summary>
		/// SyncRequest does not send this, but RegisterRequest sends it as the keychain attribute.
		/// The register answer carries a keychain value too.
		/// </summary>
		public string DeviceIdKeychain { get; set; }
		public long TimeDiffClientServer { get; set; }
		public bool IsFirstLaunchFromServer { get; set; }
		public long FirstInstallTimestamp { get; set; }
		public bool MultiLanguage { get; set; }
		public bool MultiCity { get; set; }
		public int SelectedLanguageId { get; set; }
		public int SelectedCityId { get; set; }
		public List<City> Cities { get; set; } = new List<City>();
		public string TextToAskCity { get; set; }
		public List<Language> Languages { get; set; } = new List<Language>();
		public string TextToAskLanguage { get; set; }
		public long TextsVersion { get; set; }
		public PartnerInfo PartnerInfo { get; set; }
		public PhoneConfirmation PhoneConfirmation { get; set; }
		public InviteFriendPromoCode InviteFriendPromoCode { get; set; }
		public LogLevel LogLevel { get; set; }
		public List<string> Features { get; set; } = new List<string>();
		public List<ImageServer> ImageServers { get; set; } = new List<ImageServer>();
		public SocialAccount VkontakteAccount { get; set; } = new SocialAccount { NetworkType = SocialNetworkType.Vkontakte };
		public SocialAccount FacebookAccount { get; set; } = new SocialAccount { NetworkType = SocialNetworkType.Facebook };
		public SocialAccount TwitterAccount { get; set; } = new SocialAccount { NetworkType = SocialNetworkType.Twitter };
		public List<SocialPost> UserSocialPosts { get; set; } = new List<SocialPost>();

		// Sync state and what the next sync sends.
		public DateTime LastSyncTimestamp { get; set; }
		/// <summary>
		/// Sent back to the server as the last-sync attribute of every sync request.
		/// </summary>
		public long LastSyncTimestampServer { get; set; }
		public bool HasUnsentPersonalInfo { get; set; }
		public bool IsSubscriptionToPushChanged { get; set; }
		public bool SubscriptionToPush { get; set; }
		public List<FeedbackRecord> FeedbackRecords { get; set; } = new List<FeedbackRecord>();
		/// <summary>
		/// Each pending goes out as a pending element on every sync. It leaves the list only when
		/// ApplyPendingResponses sees its Id in a sync answer.
		/// </summary>
		public List<Pending> Pendings { get; set; } = new List<Pending>();
		public List<Pending> PendingsToValidateWithBonuscard { get; set; } = new List<Pending>();
		public long PendingsToValidateWithBonuscardCreationTimestamp { get; set; }
		/// <summary>
		/// Each id is sent as a message-answer element on sync.
		/// </summary>
		public List<long> AnsweredMessageIds { get; set; } = new List<long>();
		public List<ServerMessage> Messages { get; set; } = new List<ServerMessage>();
		/// <summary>
		/// 0 means no code entered, and ClearPromoCode resets to it. SyncRequest sends the value
		/// even when it is 0.
		/// </summary>
		public int EnteredPromoCode { get; set; }
		public bool PromoCodeEnabled { get; set; }
		public bool DoNotAskUserAboutPromoCodeAnymore { get; set; }
		public string TextToEnterPromoCode { get; set; }
		public string TextToAskPromoCode { get; set; }
		public bool NeedToAskFeedbackAfterBonuscardValidation { get; set; }
		public bool AskToLeaveMarketFeedback { get; set; }

		// Points, cards and sections.
		public int PointsAmount { get; set; }
		public int StartPresentId { get; set; }
		public bool CanUseStartPresentNow { get; set; }
		public string CantUseStartPresentReason { get; set; }
		public bool UserValidatedPresent { get; set; }
		public bool UserValidatedBonusCard { get; set; }
		/// <summary>
		/// Order here is insertion order: Put replaces an existing Id in place and appends a new Id
		/// at the end.
		/// </summary>
		public List<Card> ShownCards { get; set; } = new List<Card>();
		public List<Card> HiddenCards { get; set; } = new List<Card>();
		public BonusCard BonusCard { get; set; }
		public Card DiscountCard { get; set; }
		public Card PayWithPointsCard { get; set; }
		public Menu Menu { get; set; }
		public List<Section> SectionsList { get; set; } = new List<Section>();
		public int WindowsPhoneFixedSectionId { get; set; }
		public int OffersSectionId { get; set; }
		public int PresentsSecionId { get; set; }

		/// <summary>
		/// Only SectionsList is stored in JSON; this property is just a read-only view of the same
		/// list.
		/// </summary>
		[JsonIgnore]
		public IEnumerable<Section> Sections => SectionsList;

		/// <summary>A snapshot of the shown, hidden and special (bonus, discount, pay-with-points) cards.</summary>
		[JsonIgnore]
		public IEnumerable<Card> AllCards =>
			ShownCards.Concat(HiddenCards).Concat(new[] { BonusCard, DiscountCard, PayWithPointsCard }.Where(card => card != null)).ToList();

		/// <summary>
		/// Example: MultiLanguage true and SelectedLanguageId 0 gives true. Once any id is chosen,
		/// or when MultiLanguage is false, it gives false.
		/// </summary>
		public bool ShouldAskLanguage()
		{
			return MultiLanguage && SelectedLanguageId == 0;
		}

		/// <summary>
		/// The same rule for cities: ask only while city choice is enabled and SelectedCityId is
		/// still 0.
		/// </summary>
		public bool ShouldAskCity()
		{
			return MultiCity && SelectedCityId == 0;
		}

		/// <summary>
		/// A null Features list counts as no active features. Matching uses string equality, so
		/// names are case-sensitive.
		/// </summary>
		public bool IsFeatureActive(string featureName)
		{
			return Features != null && Features.Contains(featureName);
		}

		public int GetPointsAmount()
		{
			return PointsAmount;
		}

		public void SetPointsAmount(int pointsAmount)
		{
			PointsAmount = pointsAmount;
		}

		public void EnterPromoCode(int code)
		{
			EnteredPromoCode = code;
		}

		public void ClearPromoCode()
		{
			EnteredPromoCode = 0;
		}

		/// <summary>Drops the pendings the server has answered.</summary>
		public void ApplyPendingResponses(List<PendingResponse> pendingResponses)
		{
			// A null list means the server answered nothing, so every pending stays.
			if (pendingResponses == null)
			{
				return;
			}
			// Only PendingId is used; Status is ignored, so any answer removes the pending.
			// Duplicate ids collapse in the set, and pendings not named in the answer are kept.
			var answeredIds = new HashSet<long>(pendingResponses.Select(response => response.PendingId));
			Pendings.RemoveAll(pending => answeredIds.Contains(pending.Id));
		}

		/// <summary>Copies the server's answers into the partner-info and form-card questions with those ids.</summary>
		public static void ApplyEnteredAnswers(List<EnteredAnswer> enteredAnswers)
		{
			// Static, so it always changes the engine's current model, not a chosen instance. With
			// no model, or no answers, nothing changes.
			var model = Engine.Instance.Model;
			if (enteredAnswers == null || model == null)
			{
				return;
			}
			// Form cards with null Questions are skipped. AllCards is a list of the same card
			// objects, so setting Answer below changes the questions the model holds.
			var questions = model.AllCards.OfType<FormCard>().Where(card => card.Questions != null).SelectMany(card => card.Questions);
			if (model.PartnerInfo?.Questions != null)
			{
				questions = questions.Concat(model.PartnerInfo.Questions);
			}
			foreach (var question in questions)
			{
				// If the answers repeat a question id, the last one wins. A question with no
				// answer keeps its current Answer.
				var answer = enteredAnswers.LastOrDefault(entered => entered.QuestionId == question.Id);
				if (answer != null)
				{
					question.Answer = answer.Answer;
				}
			}
		}

		/// <summary>
		/// Searches shown, then hidden, then the bonus, discount and pay-with-points cards, and
		/// returns the first card with that Id. Returns null if none has it.
		/// </summary>
		public Card GetCard(int cardId)
		{
			return AllCards.FirstOrDefault(card => card.Id == cardId);
		}

		/// <summary>
		/// Unlike GetCard, looks only in ShownCards.
		/// </summary>
		public Card GetCardFromShown(int cardId)
		{
			return ShownCards.Find(card => card.Id == cardId);
		}

		/// <summary>
		/// Adding and updating are the same operation: an Id already in the list is replaced rather
		/// than duplicated.
		/// </summary>
		public void AddCardToShown(Card card)
		{
			Put(ShownCards, card, null);
		}

		public void UpdateCardInShown(Card card)
		{
			Put(ShownCards, card, null);
		}

		/// <summary>
		/// A no-op when no shown card has that Id.
		/// </summary>
		public void RemoveCardFromShown(int cardId)
		{
			Take(ShownCards, cardId);
		}

		public void AddCardToHidden(Card card)
		{
			Put(HiddenCards, card, null);
		}

		public void UpdateCardInHidden(Card card)
		{
			Put(HiddenCards, card, null);
		}

		public void RemoveCardFromHidden(int cardId)
		{
			Take(HiddenCards, cardId);
		}

		/// <summary>
		/// Take removes the old copy from HiddenCards and passes it as previous, so its loaded
		/// preview survives the move. If the card was not hidden, it is still added to ShownCards.
		/// </summary>
		public void MoveCardFromHiddenToShown(Card card)
		{
			Put(ShownCards, card, Take(HiddenCards, card.Id));
		}

		public void MoveCardFromShownToHidden(Card card)
		{
			// The same as MoveCardFromHiddenToShown in the other direction.
			Put(HiddenCards, card, Take(ShownCards, card.Id));
		}

		/// <summary>Returns true when the bonus card is another one (by Id and Title) than before.</summary>
		public bool SetBonusCard(BonusCard bonusCard)
		{
			// Computed before the assignment, against the old card. Example: old card Id 5 titled
			// Gold and new card Id 5 titled Gold gives false, even if other fields differ. Going
			// from null to a card, or from a card to null, gives true.
			bool changed = !IsSameCard(BonusCard, bonusCard);
			// The new object always replaces the old one, even when the identity is unchanged;
			// only the preview bytes may carry over.
			BonusCard = KeepLoadedImage(BonusCard, bonusCard);
			return changed;
		}

		public bool SetDiscountCard(Card discountCard)
		{
			bool changed = !IsSameCard(DiscountCard, discountCard);
			DiscountCard = KeepLoadedImage(DiscountCard, discountCard);
			return changed;
		}

		public bool SetPayWithPointsCard(Card payWithPointsCard)
		{
			bool changed = !IsSameCard(PayWithPointsCard, payWithPointsCard);
			PayWithPointsCard = KeepLoadedImage(PayWithPointsCard, payWithPointsCard);
			return changed;
		}

		/// <summary>
		/// An existing section with the same Id is replaced, not added twice.
		/// </summary>
		public void AddSection(Section section)
		{
			UpdateSection(section);
		}

		/// <summary>Replaces the section with the same id, or adds it.</summary>
		public void UpdateSection(Section section)
		{
			// Only the first section with a matching Id is replaced. A new section is appended at
			// the end until SortSections runs.
			int index = SectionsList.FindIndex(existing => existing.Id == section.Id);
			if (index >= 0)
			{
				SectionsList[index] = section;
			}
			else
			{
				SectionsList.Add(section);
			}
		}

		public void RemoveSection(int sectionId)
		{
			// Removes every section with that Id; a no-op when there is none.
			SectionsList.RemoveAll(section => section.Id == sectionId);
		}

		public void SortSections()
		{
			// OrderBy is stable, so sections with equal Order keep their relative order. The
			// result is a new list assigned to SectionsList.
			SectionsList = SectionsList.OrderBy(section => section.Order).ToList();
		}

		/// <summary>Replaces the card with the same id in the list, or adds it.</summary>
		private static void Put(List<Card> cards, Card card, Card previous)
		{
			// With an Id match, the image source is previous when given (a card just taken from
			// the other list), otherwise the entry being replaced. Without a match, the card is
			// appended and only previous can supply bytes.
			int index = cards.FindIndex(existing => existing.Id == card.Id);
			if (index >= 0)
			{
				cards[index] = KeepLoadedImage(previous ?? cards[index], card);
			}
			else
			{
				cards.Add(KeepLoadedImage(previous, card));
			}
		}

		private static Card Take(List<Card> cards, int cardId)
		{
			// Removes only the first card with that Id and returns it, or returns null with the
			// list unchanged.
			var card = cards.Find(existing => existing.Id == cardId);
			if (card != null)
			{
				cards.Remove(card);
			}
			return card;
		}

		private static bool IsSameCard(Card first, Card second)
		{
			// Two nulls count as the same card, and exactly one null counts as different.
			// Otherwise only Id and Title are compared; description, order and image are ignored.
			return first == null ? second == null : second != null && first.Id == second.Id && first.Title == second.Title;
		}

		/// <summary>Keeps the preview already in memory when a card is replaced by a version with the same image.</summary>
		private static T KeepLoadedImage<T>(Card previous, T card) where T : Card
		{
			// Bytes carry over only when both cards have a preview, the new one is not loaded and
			// the Urls are equal. Two null Urls also count as equal.
			if (previous?.PreviewImage != null && card?.PreviewImage != null && !card.PreviewImage.IsLoaded()
				&& previous.PreviewImage.Url == card.PreviewImage.Url)
			{
				card.PreviewImage.Bytes = previous.PreviewImage.Bytes;
			}
			// Returns the same object it was given, possibly with Bytes filled in; a null card
			// passes through unchanged.
			return card;
		}
	}
}
