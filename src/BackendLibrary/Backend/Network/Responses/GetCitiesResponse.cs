using System.Collections.Generic;
using BackendLibrary.Backend.ModelFolder;

namespace BackendLibrary.Backend.Network.Responses
{
	/// <summary>
	/// The partner's cities and the text that asks the user to choose one.
	/// </summary>
	public class GetCitiesResponse : Response
	{
		public List<City> Cities { get; set; }
		public string TextToAskCity { get; set; }
	}
}
