using System.Collections.Generic;
using BackendLibrary.Backend.ModelFolder.Questions;

namespace BackendLibrary.Backend.ModelFolder
{
	/// <summary>The partner's details and the personal questions it asks its users.</summary>
	public class PartnerInfo
	{
		public string Name { get; set; }
		public string Currency { get; set; }
		public string TechSupportPhone { get; set; }
		public string MarketUrl { get; set; }
		public List<Question> Questions { get; set; } = new List<Question>();
	}
}
