/*
 * Refreshes a social account's user info and then schedules a model save. It does nothing when
 * that network is not logged in or the engine reports no internet connection. The task is never
 * necessary and has no continuations.
 */
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Backend.EngineFolder.Network;
using BackendLibrary.SocialNetworks;

namespace BackendLibrary.Backend.TasksFolder
{
	public class DownloadSocialAccountUserInfoTask : Task
	{
		private readonly SocialAccount _socialAccount;

		public DownloadSocialAccountUserInfoTask(SocialAccount socialAccount) : base(
			"DownloadSocialAccountUserInfoTask: " + socialAccount.NetworkType, false, null, null)
		{
			_socialAccount = socialAccount;
		}

		public override void ExecuteTask()
		{
			if (!LpBackend.Instance.IsLoggedIn (_socialAccount.NetworkType))
			{
				return;
			}

			if(Engine.NetworkState == EngineFolder.Network.NetworkState.NoInternetConnection)
			{
				return;
			}

			SocialAccount.DownloadUserInfo(_socialAccount);
			Engine.ScheduleSaveModelImmediately ();
		}
	}
}
