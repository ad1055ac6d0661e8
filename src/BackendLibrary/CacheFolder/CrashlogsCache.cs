using System.Collections.Generic;
using System.IO;
using BackendLibrary.LogFolder;

namespace BackendLibrary.CacheFolder
{
	/// <summary>Keeps crash logs in "crashlogs.json" until SendCrashLogsTask has sent them.</summary>
	public static class CrashlogsCache
	{
		private const string FileName = "crashlogs.json";
		private static readonly object _fileLock = new object();

		/// <summary>The stored crash logs, or null when there are none.</summary>
		public static LogItem[] LoadCrashLogs()
		{
			lock (_fileLock)
			{
				return CachePaths.ReadJson<LogItem[]>(FileName);
			}
		}

		public static void SaveCrashLog(LogItem item)
		{
			lock (_fileLock)
			{
				var logs = new List<LogItem>(CachePaths.ReadJson<LogItem[]>(FileName) ?? new LogItem[0]);
				logs.Add(item);
				CachePaths.WriteJson(FileName, logs);
			}
		}

		public static void DeleteCrashLogs()
		{
			lock (_fileLock)
			{
				File.Delete(CachePaths.GetPath(FileName));
			}
		}
	}
}
