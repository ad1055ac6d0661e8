namespace BackendLibrary.SocialNetworks
{
	/// <summary>The social networks an account can be linked with.</summary>
	public enum SocialNetworkType
	{
		Vkontakte,
		Facebook,
		Twitter
	}
}
