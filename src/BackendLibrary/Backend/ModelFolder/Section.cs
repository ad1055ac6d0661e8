using System.Linq;
using System.Text.Json.Serialization;
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.UtilsFolder;

namespace BackendLibrary.Backend.ModelFolder
{
	/// <summary>A group of cards on the main screen; sections are shown in Order.</summary>
	[JsonPolymorphic]
	[JsonDerivedType(typeof(Section), "section")]
	[JsonDerivedType(typeof(ChildSection), "child")]
	public class Section
	{
		public int Id { get; set; }
		public string Title { get; set; }
		public int Order { get; set; }
		public LPImage HeaderImage { get; set; }

		/// <summary>The model's section with that id, or null.</summary>
		public static Section GetSectionById(int sectionId)
		{
			return Engine.Instance.Model.SectionsList.FirstOrDefault(section => section.Id == sectionId);
		}
	}
}
