/*
 * Runs one sync round trip with the server and merges the reply into the shared model. ExecuteTask
 * records three values the user can edit, sends the sync request, blocks for the reply, and then
 * applies it under Model.Lock through ApplyResponseToModel. ApplyResponseToModel calls ApplyWipe,
 * ApplyCards, ApplyMessages and ApplySections, and schedules follow-up work. The recorded values
 * show whether the user changed something while the request was in flight, so those edits are kept
 * for the next sync instead of being overwritten. A true result from the merge triggers a main
 * screen refresh.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Backend.EngineFolder.Network;
using BackendLibrary.Backend.Exceptions;
using BackendLibrary.Backend.ModelFolder;
using BackendLibrary.Backend.ModelFolder.Cards;
using BackendLibrary.Backend.ModelFolder.Cards.Coupons;
using BackendLibrary.Backend.ModelFolder.Internal;
using BackendLibrary.Backend.Network.Requests;
using BackendLibrary.Backend.Network.Responses;
using BackendLibrary.Backend.Utils.Messages;
using BackendLibrary.LogFolder;
using BackendLibrary.SocialNetworks;

namespace BackendLibrary.Backend.TasksFolder
{
	public class SyncTask : Task
	{
		/// <summary>
		/// Snapshots taken at the start of ExecuteTask. ApplyResponseToModel compares the live
		/// model against them to detect edits made while the request was pending.
		/// </summary>
		private bool _isSubscriptionToPushChangedAtSyncStart;
		private int _feedbackRecordsCountAtSyncStart;
		private int _promoCodeAtSyncStart;

		public SyncTask(bool isNecessaryTask = false, Action successContinuationAction = null, Action failContinuationAction = null)
			: base("SyncTask", isNecessaryTask, successContinuationAction, failContinuationAction)
		{
		}

		public override void ExecuteTask()
		{
			// These are captured before the request is generated, so any later difference means
			// the user edited the value after this sync began.
			_isSubscriptionToPushChangedAtSyncStart = Engine.Instance.Model.IsSubscriptionToPushChanged;
			_feedbackRecordsCountAtSyncStart = Engine.Instance.Model.FeedbackRecords.Count;
			_promoCodeAtSyncStart = Engine.Instance.Model.EnteredPromoCode;

			var request = new SyncRequest();
			string payload = request.GenerateRequestAndCatchExceptions();
			if (String.IsNullOrWhiteSpace(payload))
			{
				throw new LpEmptyRequestException();
			}

			// .Result blocks this thread until the POST completes. An empty payload, a null reply
			// or a reply of another type throws, and the model is left untouched.
			var response = ServerRequester.SendPostRequest(payload, "sync").Result;
			if (response == null)
			{
				throw new LpNoResponseException();
			}

			if (!(response is SyncResponse))
			{
				throw new LpUnexpectedResponseException(response);
			}

			// The merge, the timestamp and the save request run as one step for any code taking
			// this lock. They still run after a sensitive wipe, even though the merge returns
			// early in that case.
			lock (Model.Lock)
			{
				bool anySensessiveDataChanged = ApplyResponseToModel(response as SyncResponse);
				Engine.Instance.Model.LastSyncTimestamp = DateTime.UtcNow;
				Engine.ScheduleSaveModelImmediately();

				if (anySensessiveDataChanged)
				{
					LpBackend.Instance.Frontend.UpdateMainScreen();
				}
			}
		}

		/// <summary>
		/// Returns true when points, cards or sections changed, otherwise whether the feature set
		/// changed. After a sensitive wipe it returns false and skips every later step.
		/// </summary>
		private bool ApplyResponseToModel(SyncResponse response)
		{
			var model = Engine.Instance.Model;

			// Time is corrected first, so everything applied below runs against the server clock.
			EngineUtils.CorrectTime(response.CurrentServerTimestamp);

			if (response.Wipe != Wipe.None)
			{
				var isWipeSensessive = ApplyWipe(response.Wipe);
				if (isWipeSensessive)
				{
					FailEventsHandler.OnWipeWithRestartMessage();
					// The remaining response data is not applied, because the wipe message asks
					// for a restart.
					return false;
				}
			}

			model.LogLevel = response.LogLevel;
			LpLogger.MinLevelToServer = (int)response.LogLevel;

			Model.ApplyEnteredAnswers(response.EnteredAnswers);

			model.HasUnsentPersonalInfo = false;

			// Example: the flag is false at start and the user toggles push during the request, so
			// it is now true. The values differ, the local choice is kept, and the flag stays set
			// so it is sent next time.
			if (model.IsSubscriptionToPushChanged == _isSubscriptionToPushChangedAtSyncStart)
			{
				model.SubscriptionToPush = response.SubscriptionToPush;
				model.IsSubscriptionToPushChanged = false;
			}
			else
			{
				LpLogger.LOG_W("Subscription to push status was changed while sending sync. Correct value will be sent next time");
			}

			// Example: 2 records were sent and the user adds one, making 3. Nothing is cleared,
			// and all 3 records go out in the next sync.
			if (model.FeedbackRecords.Count == _feedbackRecordsCountAtSyncStart)
			{
				model.FeedbackRecords.Clear();
			}
			else
			{
				LpLogger.LOG_W("Feedback records was added while sending sync. They will be sent next time");
			}

			model.ApplyPendingResponses(response.PendingResponses);
			model.StartPresentId = response.StartPresentId;
			model.CanUseStartPresentNow = response.CanUseStartPresentNow;
			model.CantUseStartPresentReason = response.CantUseStartPresentReason;
			model.UserValidatedPresent = response.UserValidatedPresent;
			model.UserValidatedBonusCard = response.UserValidatedBonusCard;

			model.AskToLeaveMarketFeedback = response.AskToLeaveMarketFeedback;

			model.UserSocialPosts = new List<SocialPost>();
			if (response.InviteFriendPromoCode != null)
			{
				model.InviteFriendPromoCode = response.InviteFriendPromoCode;
			}

			bool pointsChanged = false;
			// The old amount is read before SetPointsAmount overwrites it. Otherwise no change
			// could be detected.
			if (model.GetPointsAmount() != response.PointsAmount)
			{
				pointsChanged = true;
			}
			model.SetPointsAmount(response.PointsAmount);

			// Cards are applied before messages, so a card added or moved to the shown list by
			// this same response passes CanOpenCardFromMessage.
			bool cardsChanged = ApplyCards(response, model);
			ApplyMessages(response, model);

			bool sectionsChanged = ApplySections(response, model);
			CheckSectionsAndCards();

			model.LastSyncTimestampServer = response.CurrentServerTimestamp;

			// The promo code is cleared only if it is still the code that was sent.
			if (_promoCodeAtSyncStart == model.EnteredPromoCode)
			{
				model.ClearPromoCode();
			}
			else
			{
				LpLogger.LOG_W("New promo code entered by user while we were sending old promo code to server in sync request. "
							   + "New code (" + Engine.Instance.Model.EnteredPromoCode + ") will be sent in next sync.");
			}

			model.PromoCodeEnabled = response.PromoCodeEnabled;
			model.TextToEnterPromoCode = response.TextToAskPromoCode;
			model.TextToAskPromoCode = response.TextDoYouHavePromoCode;

			bool anyFeaturesChanged = false;
			// A null list keeps the current features and reports no change. The two-way membership
			// check ignores order. For example, [a,b] against [b,a] is unchanged, but [a] against
			// [a,b] is changed.
			if (response.Features != null)
			{
				foreach (var feature in response.Features)
				{
					if (!model.Features.Contains(feature))
					{
						anyFeaturesChanged = true;
						break;
					}
				}
				foreach (var feature in model.Features)
				{
					if (!response.Features.Contains(feature))
					{
						anyFeaturesChanged = true;
						break;
					}
				}
				model.Features = response.Features;
				LpLogger.LOG_D("Features updated.");
			}

			if (response.NeedToUpdateTexts)
			{
				Engine.ScheduleUpdateTexts();
			}

			// Partner info and another sync are both queued, so the next sync runs after the
			// partner data is refreshed.
			if (response.NeedToUpdatePartnerInfo)
			{
				Engine.ScheduleUpdatePartnerInfo();
				Engine.ScheduleSync();
			}

			if (response.NeedToUpdateMenu)
			{
				Engine.ScheduleTaskImmediately(new SyncMenuTask(IsNecessaryTask));
			}

			Engine.Instance.MessageCenter.TryToShowNextMessage();

			// Image loading is queued only for non-necessary syncs.
			if (!IsNecessaryTask)
			{
				Engine.ScheduleLoadMainScreenImages();
				Engine.ScheduleDownloadAllMissingImagesInBackground();
			}

			if (response.UpdateInfo != null)
			{
				Engine.OnPoliteUpdateCame(response.UpdateInfo);
			}

			Engine.Instance.Model.PhoneConfirmation = response.PhoneConfirmation;

			// Sorted before comparing so server ordering differences don't force a new server
			// selection. An empty list leaves no current server, and images are then not downloaded.
			response.ImageServers.Sort(ImageServer.PriorityComparator);
			bool mustSelectNewImageServer = Engine.CurrentImageServer == null
											|| !Engine.Instance.Model.ImageServers.SequenceEqual(response.ImageServers);
			Engine.Instance.Model.ImageServers = response.ImageServers;
			if (mustSelectNewImageServer)
			{
				Engine.CurrentImageServer = Engine.Instance.Model.ImageServers.FirstOrDefault();
			}

			if (!pointsChanged && !cardsChanged && !sectionsChanged)
			{
				return anyFeaturesChanged;
			}
			return true;
		}

		/// <summary>
		/// A message whose card cannot be opened is dropped entirely. Every other message goes to
		/// both the model and the MessageCenter. Coupons referenced by a message are flagged with
		/// WasUsedInMessageWithCard.
		/// </summary>
		private static void ApplyMessages(SyncResponse response, Model model)
		{
			foreach (var message in response.Messages)
			{
				if (message.LogicType == MessageLogicType.ServerTextWithCard)
				{
					if (!CanOpenCardFromMessage(message.CardId))
					{
						LpLogger.LOG_E("No card " + message.CardId + " from message in model. Message will be ignored");
						continue;
					}

					// Mark card from message to be not-muted.
					var card = model.GetCard(message.CardId);
					if (card is Coupon)
					{
						(card as Coupon).WasUsedInMessageWithCard = true;
					}
				}

				model.Messages.Add(message);
				Engine.Instance.MessageCenter.AddMessage(message);
			}
		}

		/// <summary>
		/// Applies hidden add, remove and update, then hidden-to-shown moves, then shown add,
		/// remove and update, then shown-to-hidden moves. Any entry in any list counts as a change,
		/// even an update that alters nothing.
		/// </summary>
		private bool ApplyCards(SyncResponse response, Model model)
		{
			bool cardsChanged = false;

			LpLogger.LOG_D("Applying cards to model");

			// Hidden cards.
			foreach (var card in response.HiddenAddCards)
			{
				model.AddCardToHidden(card);
				cardsChanged = true;
			}
			foreach (var card in response.HiddenRemoveCards)
			{
				model.RemoveCardFromHidden(card.Id);
				cardsChanged = true;
			}
			foreach (var card in response.HiddenUpdateCards)
			{
				model.UpdateCardInHidden(card);
				cardsChanged = true;
			}

			// Card move.
			foreach (var card in response.FromHiddenToShownCards)
			{
				model.MoveCardFromHiddenToShown(card);
				cardsChanged = true;
			}

			// Shown cards.
			foreach (var card in response.ShownAddCards)
			{
				model.AddCardToShown(card);
				cardsChanged = true;
			}
			foreach (var card in response.ShownRemoveCards)
			{
				model.RemoveCardFromShown(card.Id);
				cardsChanged = true;
			}
			foreach (var card in response.ShownUpdateCards)
			{
				model.UpdateCardInShown(card);
				cardsChanged = true;
			}

			// Card move.
			foreach (var card in response.FromShownToHiddenCards)
			{
				model.MoveCardFromShownToHidden(card);
				cardsChanged = true;
			}

			// All three setters are stored before being combined, so each one always runs. A
			// short-circuit would skip the later ones once an earlier result was true.
			var bonusCardChanged = model.SetBonusCard(response.BonusCard);
			var discountCardChanged = model.SetDiscountCard(response.DiscountCard);
			var payWithPointsCardChanged = model.SetPayWithPointsCard(response.PayWithPointsCard);

			return cardsChanged || bonusCardChanged || discountCardChanged || payWithPointsCardChanged;
		}

		/// <summary>
		/// Removes, then adds, then updates sections, and finally re-sorts them. Any entry counts
		/// as a change. The three section id assignments do not.
		/// </summary>
		private static bool ApplySections(SyncResponse response, Model model)
		{
			bool sectionsChanged = false;

			LpLogger.LOG_D("Applying sections to model");

			model.WindowsPhoneFixedSectionId = response.WindowsPhoneFixedSectionId;
			model.OffersSectionId = response.OffersSectionId;
			model.PresentsSecionId = response.PresentsSecionId;

			// Sections.
			foreach (var section in response.SectionsToRemove)
			{
				model.RemoveSection(section.Id);
				sectionsChanged = true;
			}
			foreach (var section in response.SectionsToAdd)
			{
				model.AddSection(section);
				sectionsChanged = true;
			}
			foreach (var section in response.SectionsToUpdate)
			{
				model.UpdateSection(section);
				sectionsChanged = true;
			}

			model.SortSections();

			return sectionsChanged;
		}

		/// <summary>
		/// Only logs cards whose SectionId resolves to no section. It does not repair or remove
		/// anything.
		/// </summary>
		public static void CheckSectionsAndCards()
		{
			foreach ( var card in Engine.Instance.Model.AllCards)
			{
				var parrentSection = Section.GetSectionById(card.SectionId);
				if (parrentSection == null)
				{
					LpLogger.LOG_E("No section for card: " + card);
				}
			}
		}

		/// <summary>
		/// Each flag is tested on its own, so combined values trigger several deletions. Only Model
		/// and All return true. For example, Logs combined with CardsImages deletes both and
		/// returns false.
		/// </summary>
		public static bool ApplyWipe(Wipe wipe)
		{
			bool isWipeSensessive = false;

			if ((wipe & Wipe.Keychain) == Wipe.Keychain)
			{
				FailEventsHandler.DeleteFilesInCache(false, false, false, false, false, false, true);
				LpLogger.LOG_W("wipe-keychain came. Keychain will be deleted.");
			}

			if ((wipe & Wipe.Logs) == Wipe.Logs)
			{
				FailEventsHandler.DeleteFilesInCache(false, false, false, true, false, false, false);
				LpLogger.LOG_W("wipe-logs came. Logs and blackbox deleted.");
			}

			if ((wipe & Wipe.Model) == Wipe.Model)
			{
				FailEventsHandler.DeleteFilesInCache(true, false, false, false, false, false, false);
				LpLogger.LOG_W("wipe-model came. Model file deleted.");
				isWipeSensessive = true;
			}

			if ((wipe & Wipe.CardsImages) == Wipe.CardsImages)
			{
				FailEventsHandler.DeleteFilesInCache(false, true, false, false, false, false, false);
				LpLogger.LOG_W("wipe-cards-images came. All previews & big-card-images deleted. We will redownload them.");
			}

			if ((wipe & Wipe.SectionsImages) == Wipe.SectionsImages)
			{
				FailEventsHandler.DeleteFilesInCache(false, false, true, false, false, false, false);
				LpLogger.LOG_W("wipe-sections-images came. All images deleted.");
			}

			if ((wipe & Wipe.All) == Wipe.All)
			{
				bool deleteModel = true;
				bool deleteCardsImages = true;
				bool deleteSectionsImages = true;
				bool deleteLog = true;

				FailEventsHandler.DeleteFilesInCache(deleteModel, deleteCardsImages, deleteSectionsImages, deleteLog, true, true, false);
				LpLogger.LOG_W("wipe-all came. All cache cleared.");
				isWipeSensessive = true;
			}

			return isWipeSensessive;
		}

		/// <summary>
		/// A card opens from a message if it is in the shown list, or if it is a menu entry whose
		/// MenuCardType is not MenuItem.
		/// </summary>
		private static bool CanOpenCardFromMessage(int cardId)
		{
			if (Engine.Instance.Model.GetCardFromShown(cardId) != null)
			{
				return true;
			}
			if (Engine.Instance.Model.Menu != null
			    && Engine.Instance.Model.Menu.FindMenuItemById(cardId) != null
				&& Engine.Instance.Model.Menu.FindMenuItemById(cardId).MenuCardType != MenuCardType.MenuItem)
			{
				return true;
			}

			return false;
		}
	}
}
