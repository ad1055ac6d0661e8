namespace BackendLibrary.Backend.Utils.Messages
{
	/// <summary>
	/// The user's answer to the rate-the-app question.
	/// </summary>
	public enum RateAppOnMarketAnswerType
	{
		Agree,
		NeverAsk,
		Late
	}
}
