namespace BackendLibrary.Backend.Utils.Messages
{
	/// <summary>
	/// A message view with a single-choice list.
	/// </summary>
	public interface IMessageSelectAnswer
	{
		/// <summary>
		/// The chosen entry's text.
		/// </summary>
		string GetSelectorAnswer();
	}
}
