using System;

namespace BackendLibrary.Backend.Utils
{
	/// <summary>
	/// Token encoding for payment URLs.
	/// </summary>
	public static class Crypto
	{
		/// <summary>
		/// The encrypted token, escaped for use in a URL query.
		/// </summary>
		public static string GetBest2PayEncryptedToken(string token)
		{
			return Uri.EscapeDataString(Com.Google.LP.Util.Util.Encrypt(token));
		}
	}
}
