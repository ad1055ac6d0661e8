namespace BackendLibrary.Backend.Utils.Messages
{
	/// <summary>
	/// A message view with a text field.
	/// </summary>
	public interface IMessageWithTextField
	{
		string GetTextFieldAnswer();
	}
}
