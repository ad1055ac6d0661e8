namespace BackendLibrary.Backend.ModelFolder
{
	/// <summary>An answer the server holds for a question of the partner info or of a form card.</summary>
	public class EnteredAnswer
	{
		public int QuestionId { get; set; }
		public string Answer { get; set; }
	}
}
