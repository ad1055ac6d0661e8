using System;

namespace BackendLibrary.Backend.Exceptions
{
	/// <summary>
	/// The Wi-Fi network answered with its own page (a captive portal) instead of the server.
	/// </summary>
	public class LpWiFiCaptivePortalException : Exception
	{
		public LpWiFiCaptivePortalException(string message) : base(message)
		{
		}

		public LpWiFiCaptivePortalException(string message, Exception innerException) : base(message, innerException)
		{
		}
	}
}
