using System.Collections.Generic;

namespace BackendLibrary.TextsFolder
{
	/// <summary>The UI texts of one language as the server sent them, by key; Version names the set.</summary>
	public class ServerTexts
	{
		public long Version { get; set; }
		public int LanguageId { get; set; }
		public Dictionary<string, string> Texts { get; set; } = new Dictionary<string, string>();
	}
}
