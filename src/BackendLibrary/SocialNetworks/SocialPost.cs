namespace BackendLibrary.SocialNetworks
{
	/// <summary>A post the user can share on a social network.</summary>
	public class SocialPost
	{
		public string Text { get; set; }
	}
}
