using System.Collections.Generic;
using BackendLibrary.Backend.ModelFolder.Questions;

namespace BackendLibrary.Backend.ModelFolder.Cards.Coupons
{
	/// <summary>A card with a form whose answers are submitted to the server.</summary>
	public class FormCard : Card
	{
		public List<Question> Questions { get; set; } = new List<Question>();
	}
}
