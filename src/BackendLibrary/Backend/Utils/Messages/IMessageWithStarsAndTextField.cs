namespace BackendLibrary.Backend.Utils.Messages
{
	/// <summary>
	/// A message view with rating stars and a text field.
	/// </summary>
	public interface IMessageWithStarsAndTextField : IMessageWithTextField
	{
		int GetRatingNumber();
	}
}
