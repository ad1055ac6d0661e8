namespace BackendLibrary.Backend.ModelFolder.Questions
{
	/// <summary>The kind of field a question is answered in.</summary>
	public enum QuestionType
	{
		EditText,
		EditPhone,
		EditEmail
	}
}
