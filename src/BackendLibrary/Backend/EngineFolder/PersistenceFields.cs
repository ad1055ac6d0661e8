using System;
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;
using BackendLibrary.CacheFolder;
using BackendLibrary.LogFolder;

namespace BackendLibrary.Backend.EngineFolder
{
	/// <summary>
	/// Settings that outlive the model: the server to use and the user's language and city
	/// choices, kept in "persistence.json" in the data folder.
	/// </summary>
	public class PersistenceFields
	{
		internal const string FileName = "persistence.json";

		public bool UseIpAddress { get; set; }

		/// <summary>
		/// The server's get URL; the platform's server unless one was set.
		/// </summary>
		[JsonIgnore]
		public string ServerUrl
		{
			get => StoredServerUrl ?? LpBackend.Instance?.PlatformConfiguration?.ServerUrl;
			set => StoredServerUrl = value;
		}

		public int SelectedCityId { get; set; }

		public int SelectedLanguageId { get; set; }

		/// <summary>
		/// The user asked never to be asked to rate the app again.
		/// </summary>
		public bool NeverAskToRateApp { get; set; }

		[JsonInclude, JsonPropertyName("ServerUrl")]
		private string StoredServerUrl { get; set; }

		private static string FilePath => Path.Combine(CachePaths.Root, FileName);

		/// <summary>
		/// The saved fields, or defaults when there are none or they cannot be read.
		/// </summary>
		internal static PersistenceFields Load()
		{
			try
			{
				if (File.Exists(FilePath))
				{
					return JsonSerializer.Deserialize<PersistenceFields>(File.ReadAllText(FilePath)) ?? new PersistenceFields();
				}
			}
			catch (Exception e)
			{
				LpLogger.LOG_W("Could not read persistence fields", e);
			}
			return new PersistenceFields();
		}

		internal void Save()
		{
			try
			{
				File.WriteAllText(FilePath, JsonSerializer.Serialize(this));
			}
			catch (Exception e)
			{
				LpLogger.LOG_E("Could not save persistence fields", e);
			}
		}
	}
}
