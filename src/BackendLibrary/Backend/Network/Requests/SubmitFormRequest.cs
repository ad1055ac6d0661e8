using System.Xml.Linq;
using BackendLibrary.Backend.ModelFolder.Cards.Coupons;

namespace BackendLibrary.Backend.Network.Requests
{
	/// <summary>
	/// Sends the answers to a form card's questions.
	/// </summary>
	public class SubmitFormRequest(FormCard formCard) : Request("submit-form")
	{
		protected override XElement Build() => With(base.Build(), Attr("card-id", formCard.Id), Answers(formCard.Questions));
	}
}
