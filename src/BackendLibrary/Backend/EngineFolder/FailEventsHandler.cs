using System;
using System.IO;
using BackendLibrary.Backend.Exceptions;
using BackendLibrary.Backend.TasksFolder;
using BackendLibrary.Backend.Utils.Messages;
using BackendLibrary.CacheFolder;
using BackendLibrary.LogFolder;
using BackendLibrary.Utils.i18n;

namespace BackendLibrary.Backend.EngineFolder
{
	/// <summary>
	/// What the app does when things go wrong: the message for a failed launch, a server error,
	/// a wipe ordered by the server.
	/// </summary>
	public static class FailEventsHandler
	{
		/// <summary>
		/// Set when the server answered 500 during the current task.
		/// </summary>
		internal static bool InternalErrorCame { get; set; }

		public static void OnInternalErrorCame()
		{
			InternalErrorCame = true;
			LpLogger.LOG_E("Internal server error");
		}

		/// <summary>
		/// After a language change outside the launch: new texts, then the main screen again.
		/// </summary>
		public static void OnChangeLanguageOnInfoScreen()
		{
			Engine.ScheduleUpdateTexts();
			Engine.ScheduleTask(new RefreshMainScreenTask());
		}

		/// <summary>
		/// The model was wiped: nothing is saved any more and the user is asked to restart.
		/// </summary>
		public static void OnWipeWithRestartMessage()
		{
			Engine.Instance.OnWiped();
			ApplicationMessage.CreatePleaseRestartAppMessage();
		}

		/// <summary>
		/// Deletes cached files: the model, card and section images, logs with crash logs, texts
		/// (arg5), the persistence fields (arg6) and the keychain.
		/// </summary>
		public static void DeleteFilesInCache(bool model, bool cardsImages, bool sectionsImages, bool logs, bool arg5, bool arg6, bool keychain)
		{
			try
			{
				string root = CachePaths.Root;
				if (model)
				{
					File.Delete(Path.Combine(root, "model.json"));
				}
				if (cardsImages)
				{
					ImagesCache.DeleteImages("card_");
				}
				if (sectionsImages)
				{
					ImagesCache.DeleteImages("section_");
				}
				if (logs)
				{
					string logsFolder = Path.Combine(root, "logs");
					if (Directory.Exists(logsFolder))
					{
						Directory.Delete(logsFolder, true);
					}
					CrashlogsCache.DeleteCrashLogs();
				}
				if (arg5)
				{
					// No set has this version, so every cached set goes.
					TextsCache.DeleteOldTexts(-1);
				}
				if (arg6)
				{
					File.Delete(Path.Combine(root, PersistenceFields.FileName));
				}
				if (keychain)
				{
					File.Delete(Path.Combine(root, "keychain"));
				}
			}
			catch (Exception e)
			{
				LpLogger.LOG_E("Could not delete cached files", e);
			}
		}

		/// <summary>
		/// The message for a launch stopped by this exception.
		/// </summary>
		internal static void OnNecessaryTaskFailed(Exception exception, bool firstLaunch)
		{
			bool serviceFailed = exception is LpErrorResponseStatusException || (exception is LpNoResponseException && InternalErrorCame);
			if (exception is LpNoResponseException && !serviceFailed)
			{
				if (firstLaunch)
				{
					ApplicationMessage.CreateFirstLaunchNoInternetMessage(I18N.NO_INTERNET);
				}
				else
				{
					ApplicationMessage.CreateNoInternetMessage();
				}
			}
			else if (exception is LpWiFiCaptivePortalException)
			{
				if (firstLaunch)
				{
					ApplicationMessage.CreateCafeWiFiInternetAtFirstLaunchMessage();
				}
				else
				{
					ApplicationMessage.CreateCafeWiFiInternetNotAtFirstLaunchMessage();
				}
			}
			else if (serviceFailed && firstLaunch)
			{
				ApplicationMessage.CreateServiceUnavailableFirstLaunchMessage();
			}
			else if (firstLaunch)
			{
				ApplicationMessage.CreateFirstLaunchFailedUpMessage();
			}
			else
			{
				ApplicationMessage.CreateServiceUnavaliableNotFirstLaunchMessage();
			}
		}
	}
}
