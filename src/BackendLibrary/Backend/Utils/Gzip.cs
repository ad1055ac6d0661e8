/*
 * Helpers for raw gzip byte arrays: header detection, decompression and compression.
 */
using System.IO;
using System.IO.Compression;

namespace BackendLibrary.Backend.Utils
{
	class Gzip
	{
		public static bool IsGzipped(byte[] bytes)
		{
			// Null or one-byte input cannot hold the two-byte magic number, so it reports not
			// gzipped.
			if (bytes == null || bytes.Length < 2)
			{
				return false;
			}
			if (bytes[0] == 0x1f && bytes[1] == 0x8b)
			{
				// Magic number 1f8b.
				return true;
			}
			return false;
		}


		public static byte[] Decompress(byte[] bytes)
		{
			using (var gz = new GZipStream(new MemoryStream(bytes), CompressionMode.Decompress))
			{
				const int Size = 4096;
				var buffer = new byte[Size];
				using (var memory = new MemoryStream())
				{
					var count = 0;
					do
					{
						// Reads in 4096-byte chunks until Read returns 0, so output of any length
						// is collected.
						count = gz.Read(buffer, 0, Size);
						if (count > 0)
						{
							memory.Write(buffer, 0, count);
						}
					}

					while (count > 0);
					return memory.ToArray();
				}
			}
		}

		public static byte[] Compress(byte[] bytes)
		{
			using (var input = new MemoryStream())
			{
				// leaveOpen is true, so disposing the gzip stream flushes its trailer into input
				// while input stays readable for ToArray.
				using (var gz = new GZipStream(input, CompressionMode.Compress, true))
				{
					gz.Write(bytes, 0, bytes.Length);
				}

				return input.ToArray();
			}
		}
	}
}
