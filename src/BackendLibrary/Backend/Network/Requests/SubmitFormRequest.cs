using System.Xml.Linq;
using BackendLibrary.Backend.ModelFolder.Cards.Coupons;

namespace BackendLibrary.Backend.Network.Requests
{
	/// <summary>
	/// Sends the answers to a form card's questions.
	/// </summary>
	public class SubmitFormRequest : Request
	{
		private readonly FormCard _formCard;

		public SubmitFormRequest(FormCard formCard)
			: base("submit-form")
		{
			_formCard = formCard;
		}

		protected override XElement Build() => With(base.Build(), Attr("card-id", _formCard.Id), Answers(_formCard.Questions));
	}
}
