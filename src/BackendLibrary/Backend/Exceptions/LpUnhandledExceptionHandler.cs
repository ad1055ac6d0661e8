using System;
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.CacheFolder;
using BackendLibrary.LogFolder;

namespace BackendLibrary.Backend.Exceptions
{
	/// <summary>
	/// Keeps an unhandled exception as a crash log, which SendCrashLogsTask sends on the next launch.
	/// </summary>
	public static class LpUnhandledExceptionHandler
	{
		public static void StartLpUnhandledExceptionHandler(object sender, string source, string exceptionText)
		{
			string text = "Unhandled exception (" + source + "): " + exceptionText;
			LpLogger.LOG_E(text);
			try
			{
				CrashlogsCache.SaveCrashLog(new LogItem
				{
					ClientId = Engine.Instance.Model?.ClientId,
					Timestamp = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(),
					Level = LogLevel.Error,
					Text = text
				});
			}
			catch (Exception e)
			{
				Console.Error.WriteLine("Could not save crash log: " + e.Message);
			}
		}
	}
}
