/*
 * Carries one parsed sync answer: account scalars, flags asking for other refreshes, and lists of
 * card and section changes split by target list. It also holds the optional special cards and the
 * server items that model methods consume, such as pending responses and entered answers.
 */
using System.Collections.Generic;
using BackendLibrary.Backend.ModelFolder;
using BackendLibrary.Backend.ModelFolder.Cards;
using BackendLibrary.Backend.ModelFolder.Cards.LoyaltyCards;
using BackendLibrary.Backend.ModelFolder.Internal;
using BackendLibrary.Backend.Utils.Messages;
using BackendLibrary.LogFolder;

namespace BackendLibrary.Backend.Network.Responses
{
	/// <summary>
	/// Answer to sync: the account state and what changed since the last sync. Lists are never null
	/// except Features (null = unchanged).
	/// </summary>
	public class SyncResponse : Response
	{
		/// <summary>
		/// Taken from the server-time attribute; 0 when absent.
		/// </summary>
		public long CurrentServerTimestamp { get; set; }
		/// <summary>
		/// Cast straight from the wipe attribute's integer, so it may hold a value with no named
		/// member.
		/// </summary>
		public Wipe Wipe { get; set; }
		public LogLevel LogLevel { get; set; }
		public int PointsAmount { get; set; }
		public int StartPresentId { get; set; }
		public bool CanUseStartPresentNow { get; set; }
		public string CantUseStartPresentReason { get; set; }
		public bool UserValidatedPresent { get; set; }
		public bool UserValidatedBonusCard { get; set; }
		public bool AskToLeaveMarketFeedback { get; set; }
		public bool SubscriptionToPush { get; set; }
		public bool PromoCodeEnabled { get; set; }
		public string TextToAskPromoCode { get; set; }
		public string TextDoYouHavePromoCode { get; set; }
		public bool NeedToUpdateTexts { get; set; }
		public bool NeedToUpdatePartnerInfo { get; set; }
		public bool NeedToUpdateMenu { get; set; }
		public int WindowsPhoneFixedSectionId { get; set; }
		public int OffersSectionId { get; set; }
		public int PresentsSecionId { get; set; }
		/// <summary>
		/// Each card list here comes from the cards group with the matching list attribute, for
		/// example shown-add or hidden-to-shown.
		/// </summary>
		public List<Card> ShownAddCards { get; set; }
		public List<Card> ShownRemoveCards { get; set; }
		public List<Card> ShownUpdateCards { get; set; }
		public List<Card> HiddenAddCards { get; set; }
		public List<Card> HiddenRemoveCards { get; set; }
		public List<Card> HiddenUpdateCards { get; set; }
		public List<Card> FromHiddenToShownCards { get; set; }
		public List<Card> FromShownToHiddenCards { get; set; }
		/// <summary>
		/// Null when the element is absent or when its card is not of the bonus kind.
		/// </summary>
		public BonusCard BonusCard { get; set; }
		public Card DiscountCard { get; set; }
		public Card PayWithPointsCard { get; set; }
		/// <summary>
		/// The three section lists come from sections groups named add, remove and update.
		/// </summary>
		public List<Section> SectionsToAdd { get; set; }
		public List<Section> SectionsToRemove { get; set; }
		public List<Section> SectionsToUpdate { get; set; }
		public List<ServerMessage> Messages { get; set; }
		/// <summary>
		/// Null means the answer had no features element. An empty list means the server sent none.
		/// </summary>
		public List<string> Features { get; set; }
		public List<ImageServer> ImageServers { get; set; }
		/// <summary>
		/// Model.ApplyPendingResponses takes this list and removes the pendings whose ids it names.
		/// </summary>
		public List<PendingResponse> PendingResponses { get; set; }
		/// <summary>
		/// Model.ApplyEnteredAnswers takes this list and copies each answer into the question with
		/// the same id.
		/// </summary>
		public List<EnteredAnswer> EnteredAnswers { get; set; }
		public InviteFriendPromoCode InviteFriendPromoCode { get; set; }
		public PhoneConfirmation PhoneConfirmation { get; set; }
		public UpdateInfo UpdateInfo { get; set; }
	}
}
