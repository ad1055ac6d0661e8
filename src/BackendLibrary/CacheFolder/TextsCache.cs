using System.IO;
using BackendLibrary.TextsFolder;

namespace BackendLibrary.CacheFolder
{
	/// <summary>Keeps each downloaded set of server texts in "texts_{version}.json".</summary>
	public static class TextsCache
	{
		public static void SaveTexts(ServerTexts serverTexts)
		{
			CachePaths.WriteJson(FileName(serverTexts.Version), serverTexts);
		}

		/// <summary>The texts of that version, or null when they are not cached.</summary>
		public static ServerTexts LoadTexts(long textsVersion)
		{
			return CachePaths.ReadJson<ServerTexts>(FileName(textsVersion));
		}

		/// <summary>Deletes every cached text set except the current one.</summary>
		public static void DeleteOldTexts(long currentTextsVersion)
		{
			string current = FileName(currentTextsVersion);
			foreach (string path in Directory.GetFiles(CachePaths.Root, "texts_*.json"))
			{
				if (Path.GetFileName(path) != current)
				{
					File.Delete(path);
				}
			}
		}

		private static string FileName(long textsVersion)
		{
			return "texts_" + textsVersion + ".json";
		}
	}
}
