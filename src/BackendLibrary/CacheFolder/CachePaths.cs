using System;
using System.IO;
using System.Text.Json;
using BackendLibrary.LogFolder;

namespace BackendLibrary.CacheFolder
{
	/// <summary>The app's data folder (the Personal folder, the app's files folder on Android) and JSON file helpers.</summary>
	public static class CachePaths
	{
		private static readonly JsonSerializerOptions _jsonOptions = new JsonSerializerOptions { IncludeFields = false };

		/// <summary>The data folder, created when missing.</summary>
		public static string Root
		{
			get
			{
				string root = Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.Create);
				if (string.IsNullOrEmpty(root))
				{
					root = Directory.GetCurrentDirectory();
				}
				Directory.CreateDirectory(root);
				return root;
			}
		}

		/// <summary>The full path of a file in the data folder; its folder is created when missing.</summary>
		public static string GetPath(string relative)
		{
			string path = Path.Combine(Root, relative);
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			return path;
		}

		/// <summary>The file's content, or default when it is missing or unreadable.</summary>
		internal static T ReadJson<T>(string relative)
		{
			string path = GetPath(relative);
			if (!File.Exists(path))
			{
				return default(T);
			}
			try
			{
				return JsonSerializer.Deserialize<T>(File.ReadAllText(path), _jsonOptions);
			}
			catch (Exception e) when (e is IOException || e is JsonException || e is NotSupportedException || e is UnauthorizedAccessException)
			{
				LpLogger.LOG_W("Can't read " + relative, e);
				return default(T);
			}
		}

		/// <summary>Writes the value through a temporary file, so a crash never leaves half a file.</summary>
		internal static void WriteJson<T>(string relative, T value)
		{
			string path = GetPath(relative);
			string temporaryPath = path + ".tmp";
			File.WriteAllText(temporaryPath, JsonSerializer.Serialize(value, _jsonOptions));
			File.Move(temporaryPath, path, true);
		}
	}
}
