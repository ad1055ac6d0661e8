using System;
using System.Text;
using BackendLibrary.Backend.Utils;

namespace Com.Google.LP.Util
{
	/// <summary>
	/// The wire encoding of POST bodies: gzip of the UTF-8 text, then Base64.
	/// </summary>
	public static class Util
	{
		public static string Encrypt(string plainText)
		{
			return Convert.ToBase64String(Gzip.Compress(Encoding.UTF8.GetBytes(plainText)));
		}

		/// <summary>
		/// The inverse of Encrypt; data holds the bytes of the Base64 text.
		/// </summary>
		public static string Decrypt(byte[] data)
		{
			return Encoding.UTF8.GetString(Gzip.Decompress(Convert.FromBase64String(Encoding.ASCII.GetString(data))));
		}
	}
}
