using BackendLibrary.LogFolder;

namespace BackendLibrary.SocialNetworks
{
	/// <summary>The user's account on one social network; Id stays null until the user logs in.</summary>
	public class SocialAccount
	{
		public SocialNetworkType NetworkType { get; set; }
		public string Id { get; set; }
		public string UserName { get; set; }

		/// <summary>
		/// The networks' sign-in services are not part of this build, so no user info can be
		/// fetched: this logs that and leaves the account unchanged.
		/// </summary>
		public static void DownloadUserInfo(SocialAccount account)
		{
			LpLogger.LOG_W("User info of " + account.NetworkType + " account " + account.Id
						   + " is not available on this build; the account is kept as is.");
		}
	}
}
