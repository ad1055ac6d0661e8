/*
 * Restores the engine's model from the local cache and prepares it for use. After a successful
 * load it copies the promo-code flag into the engine and requires a client id and a non-zero
 * public id. It then drops expired cards, sorts sections, applies the log level and re-queues
 * unshown messages. Finally it empties any delivery cart, picks the first image server and may
 * clear stale bonuscard pendings. A missing id or image server throws
 * LpNecessaryTaskFailedException.
 */
using System;
using System.Linq;
using BackendLibrary.Backend.ModelFolder;
using BackendLibrary.Backend.Utils.Messages;
using BackendLibrary.CacheFolder;
using BackendLibrary.Utils.i18n;
using BackendLibrary.LogFolder;
using RestSharp.Serializers;
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Backend.Exceptions;
using BackendLibrary.Backend.Utils;

namespace BackendLibrary.Backend.TasksFolder
{
	public class LoadModelFromCacheTask : Task
	{
		public LoadModelFromCacheTask(Action successContinuationAction = null, Action failContinuationAction = null)
		: base("LoadModelFromCacheTask", true, successContinuationAction, failContinuationAction)
		{
		}

		public override void ExecuteTask()
		{
			bool success = ModelCache.LoadModel();
			// A failed load returns quietly, with no exception, and leaves engine state untouched.
			if (! success)
			{
				return;
			}

			// SaveModelToCacheTask copies this flag back into the model before saving, so after
			// loading the engine field is the live copy.
			Engine.DoNotAskUserAboutPromoCodeAnymore = Engine.Instance.Model.DoNotAskUserAboutPromoCodeAnymore;

		    if (string.IsNullOrEmpty(Engine.Instance.Model.ClientId) || Engine.Instance.Model.PublicId == 0)
		    {
		        throw new LpNecessaryTaskFailedException("Empty clientId in loaded model");
		    }

		    EngineUtils.FilterExpiredCards();
			Engine.Instance.Model.SortSections();

			LpLogger.MinLevelToServer = (int)Engine.Instance.Model.LogLevel;

			CreateMessagesFromCached();


			if (Engine.Instance.Model.IsFeatureActive("delivery") && Engine.Instance.Model.Menu != null)
			{
				Engine.Instance.Model.Menu.SetDeliveryCartEmpty();
				Engine.ScheduleSaveModelImmediately();
			}

			if (Engine.Instance.Model.ImageServers == null || Engine.Instance.Model.ImageServers.Count == 0)
			{
				throw new LpNecessaryTaskFailedException("No imageServer found in cache");
			}
			Engine.CurrentImageServer = Engine.Instance.Model.ImageServers[0];

			if (Engine.Instance.Model.IsFeatureActive("teaspoon-integration") &&
			    Engine.Instance.Model.PendingsToValidateWithBonuscardCreationTimestamp != 0L)
			{
				// Pendings older than 7,200,000 ms (two hours) are cleared: created at 1,000,000
				// and now 8,300,000 gives 7,300,000, which exceeds the limit.
				if (EngineUtils.CurrentTimestampMilis - Engine.Instance.Model.PendingsToValidateWithBonuscardCreationTimestamp > 7200000L)
				{
					Engine.Instance.Model.PendingsToValidateWithBonuscard = new System.Collections.Generic.List<Pending>();
				}
			}
		}

		private void CreateMessagesFromCached()
		{
			// Only messages not yet shown are rebuilt through CreateMessageFromCached and handed
			// to the message center.
			var unshownMessages = Engine.Instance.Model.Messages.Where(message => !message.WasShown);

			foreach (ServerMessage cachedMessage in unshownMessages)
			{
				Engine.Instance.MessageCenter.AddMessage(ServerMessage.CreateMessageFromCached(cachedMessage));
			}
		}
	}
}
