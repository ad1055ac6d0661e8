namespace BackendLibrary.Backend.Utils.Messages
{
	/// <summary>
	/// What a message's positive button does.
	/// </summary>
	public delegate void PositiveButtonClick();

	/// <summary>
	/// What a message's negative button does.
	/// </summary>
	public delegate void NegativeButtonClick();
}
