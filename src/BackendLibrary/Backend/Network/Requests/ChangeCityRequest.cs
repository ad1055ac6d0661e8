using System.Xml.Linq;

namespace BackendLibrary.Backend.Network.Requests
{
	/// <summary>
	/// Tells the server the city selected in the model.
	/// </summary>
	public class ChangeCityRequest : Request
	{
		public ChangeCityRequest()
			: base(GetMethodName())
		{
		}

		public static string GetMethodName() => "change-city";

		protected override XElement Build() => With(base.Build(), Attr("city-id", Model.SelectedCityId));
	}
}
