/*
 * Restores translated texts from the local cache using the version stored on the model. A version
 * of 0 fails this necessary task. If the cache holds that version, I18N switches to it and older
 * cached texts are deleted; otherwise nothing changes.
 */
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Backend.Exceptions;
using BackendLibrary.CacheFolder;
using BackendLibrary.TextsFolder;
using BackendLibrary.Utils.i18n;

namespace BackendLibrary.Backend.TasksFolder
{
	public class LoadI18NTask : Task
	{
		public LoadI18NTask(System.Action successContinuationAction = null,
		                    System.Action failContinuationAction = null) : base("LoadI18NTask", true,
			successContinuationAction, failContinuationAction)
		{
		}

		public override void ExecuteTask()
		{
			long textsVersion = Engine.Instance.Model.TextsVersion;
			if (textsVersion == 0)
			{
				throw new LpNecessaryTaskFailedException ("Model hasn't texts version");
			}

			ServerTexts serverTexts = TextsCache.LoadTexts (textsVersion);
			if (serverTexts != null)
			{
				I18N.SetTextSource(serverTexts);
				TextsCache.DeleteOldTexts (textsVersion);
			}
		}
	}
}
