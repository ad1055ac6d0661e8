namespace BackendLibrary.Backend.ModelFolder.Questions
{
	/// <summary>A question of the partner info, a form card or the delivery form, with the user's answer.</summary>
	public class Question
	{
		public int Id { get; set; }
		public QuestionType Type { get; set; }
		public string Text { get; set; }
		public string Hint { get; set; }
		public string Answer { get; set; }
	}
}
