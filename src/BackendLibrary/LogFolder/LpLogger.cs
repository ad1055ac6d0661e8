using System;
using BackendLibrary.Backend.EngineFolder;

namespace BackendLibrary.LogFolder
{
	/// <summary>
	/// Writes log lines to the console and keeps those at or above MinLevelToServer in the cached
	/// log boxes that SendLowLevelLogsTask sends.
	/// </summary>
	public static class LpLogger
	{
		/// <summary>
		/// The lowest LogLevel (as int) that is kept for the server.
		/// </summary>
		public static int MinLevelToServer { get; set; } = (int)LogLevel.Warning;

		public static CachedDebugLogs CachedDebugLogs { get; } = new CachedDebugLogs();

		public static void LOG_D(string message)
		{
			Write(LogLevel.Debug, message, null);
		}

		public static void LOG_I(string message)
		{
			Write(LogLevel.Info, message, null);
		}

		public static void LOG_W(string message, Exception exception = null)
		{
			Write(LogLevel.Warning, message, exception);
		}

		public static void LOG_E(string message, Exception exception = null, object extra = null)
		{
			Write(LogLevel.Error, extra == null ? message : message + " (" + extra + ")", exception);
		}

		private static void Write(LogLevel level, string message, Exception exception)
		{
			string text = exception == null ? message : message + ": " + exception;
			Console.Error.WriteLine(DateTime.Now.ToString("HH:mm:ss.fff") + " [" + level + "] " + text);
			if ((int)level < MinLevelToServer)
			{
				return;
			}
			CachedDebugLogs.Add(new LogItem
			{
				ClientId = Engine.Instance?.Model?.ClientId,
				Timestamp = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(),
				Level = level,
				Text = text
			});
		}
	}
}
