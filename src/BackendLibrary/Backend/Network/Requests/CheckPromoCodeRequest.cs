using System.Xml.Linq;

namespace BackendLibrary.Backend.Network.Requests
{
	/// <summary>
	/// Checks the promo code entered in the model.
	/// </summary>
	public class CheckPromoCodeRequest : Request
	{
		public CheckPromoCodeRequest()
			: base(GetMethodName())
		{
		}

		public static string GetMethodName() => "check-promo-code";

		protected override XElement Build() => With(base.Build(), Attr("code", Model.EnteredPromoCode));
	}
}
