using System.IO;
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Backend.ModelFolder;

namespace BackendLibrary.CacheFolder
{
	/// <summary>
	/// Keeps the model in "model.json", and the client id and keychain id in files of their own
	/// ("client_id", "keychain") that a model wipe leaves.
	/// </summary>
	public static class ModelCache
	{
		private const string ModelFile = "model.json";
		private const string ClientIdFile = "client_id";
		private const string KeychainFile = "keychain";

		/// <summary>
		/// Replaces Engine.Instance.Model with the saved one; false when there is none or it is
		/// unreadable. Then the saved keychain id goes into the current model, so registering
		/// again sends it.
		/// </summary>
		public static bool LoadModel()
		{
			var model = CachePaths.ReadJson<Model>(ModelFile);
			lock (Model.Lock)
			{
				if (model != null)
				{
					Engine.Instance.Model = model;
					return true;
				}
				string keychainPath = CachePaths.GetPath(KeychainFile);
				if (Engine.Instance.Model != null && File.Exists(keychainPath))
				{
					Engine.Instance.Model.DeviceIdKeychain = File.ReadAllText(keychainPath);
				}
				return false;
			}
		}

		public static void SaveModel()
		{
			lock (Model.Lock)
			{
				CachePaths.WriteJson(ModelFile, Engine.Instance.Model);
			}
		}

		public static void SaveClientId()
		{
			File.WriteAllText(CachePaths.GetPath(ClientIdFile), Engine.Instance.Model.ClientId ?? "");
		}

		public static void SaveDeviceIdKeychain()
		{
			File.WriteAllText(CachePaths.GetPath(KeychainFile), Engine.Instance.Model.DeviceIdKeychain ?? "");
		}
	}
}
