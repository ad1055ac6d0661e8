namespace BackendLibrary.Backend.Utils.Messages
{
	/// <summary>
	/// A message view with a check box.
	/// </summary>
	public interface IMessageWithCheckBox
	{
		bool GetCheckBoxState();
	}
}
