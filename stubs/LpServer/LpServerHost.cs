// Stands in for the product's loyalty server: the HTTP side on 127.0.0.1 (POST /lp/{type} with the
// Base64(Gzip(UTF-8 XML)) wire encoding, GET of any other path answered with a blank PNG).
using System;
using System.Buffers.Binary;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace LpServer
{
	/// <summary>The loyalty server stand-in, usable in-process by tests; Stop (or Dispose) frees the port.</summary>
	public sealed class LpServerHost : IDisposable
	{
		private HttpListener _listener;
		private readonly LpService _service;
		private Thread _thread;
		private volatile bool _running;

		/// <summary>Port 0 picks a free port; dataFile defaults to partner.xml beside the assembly.</summary>
		public LpServerHost(int port, string dataFile = null)
		{
			if (port == 0)
			{
				var probe = new TcpListener(IPAddress.Loopback, 0);
				probe.Start();
				port = ((IPEndPoint)probe.LocalEndpoint).Port;
				probe.Stop();
			}
			BaseUrl = "http://127.0.0.1:" + port;
			_service = new LpService(dataFile ?? Path.Combine(AppContext.BaseDirectory, "partner.xml"), BaseUrl);
		}

		/// <summary>"http://127.0.0.1:PORT", without a trailing slash.</summary>
		public string BaseUrl { get; }

		/// <summary>The code of the last confirmation SMS the server "sent".</summary>
		public string LastSmsCode
		{
			get
			{
				lock (_service)
				{
					return _service.LastSmsCode;
				}
			}
		}

		public void Start()
		{
			// A closed HttpListener cannot start again: each Start takes a new one, so Stop then Start works.
			_listener = new HttpListener();
			_listener.Prefixes.Add(BaseUrl + "/");
			_listener.Start();
			_running = true;
			_thread = new Thread(Listen) { IsBackground = true, Name = "LpServer" };
			_thread.Start();
		}

		public void Stop()
		{
			_running = false;
			_listener?.Close();
			_thread?.Join();
			_thread = null;
		}

		public void Dispose() => Stop();

		/// <summary>Base64 of the gzipped UTF-8 text, as the client's Util.Encrypt.</summary>
		public static string Encode(string text)
		{
			var buffer = new MemoryStream();
			using (var gzip = new GZipStream(buffer, CompressionLevel.Optimal, true))
			{
				gzip.Write(Encoding.UTF8.GetBytes(text));
			}
			return Convert.ToBase64String(buffer.ToArray());
		}

		/// <summary>The inverse of Encode.</summary>
		public static string Decode(string text)
		{
			using var gzip = new GZipStream(new MemoryStream(Convert.FromBase64String(text.Trim())), CompressionMode.Decompress);
			using var reader = new StreamReader(gzip, Encoding.UTF8);
			return reader.ReadToEnd();
		}

		private void Listen()
		{
			while (_running)
			{
				try
				{
					var context = _listener.GetContext();
					ThreadPool.QueueUserWorkItem(_ => Serve(context));
				}
				catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException || e is InvalidOperationException)
				{
					if (_running)
					{
						Console.Error.WriteLine("LpServer: " + e.Message);
					}
				}
			}
		}

		private void Serve(HttpListenerContext context)
		{
			var request = context.Request;
			var response = context.Response;
			try
			{
				var path = request.Url.AbsolutePath;
				var body = Array.Empty<byte>();
				if (request.HttpMethod == "POST" && path.StartsWith("/lp/", StringComparison.Ordinal))
				{
					using var reader = new StreamReader(request.InputStream, Encoding.UTF8);
					body = Encoding.ASCII.GetBytes(Reply(path.Substring(4), reader.ReadToEnd()));
					response.ContentType = "text/plain";
				}
				else if (request.HttpMethod == "GET" && !path.StartsWith("/lp/", StringComparison.Ordinal))
				{
					body = BlankPng(Side(request.QueryString["width"]), Side(request.QueryString["height"]));
					response.ContentType = "image/png";
				}
				else
				{
					response.StatusCode = 404;
				}
				response.ContentLength64 = body.Length;
				response.OutputStream.Write(body);
				response.Close();
			}
			catch (Exception e)
			{
				Console.Error.WriteLine("LpServer: " + request.Url + ": " + e.Message);
				response.Abort();
			}
		}

		private string Reply(string type, string body)
		{
			XElement answer;
			try
			{
				var xml = XElement.Parse(Decode(body));
				lock (_service)
				{
					answer = _service.Handle(type, xml);
				}
			}
			catch (Exception e)
			{
				answer = LpService.Error("Cannot serve " + type + ": " + e.Message);
			}
			if ((string)answer.Attribute("type") == "error")
			{
				Console.Error.WriteLine("LpServer: " + type + ": " + answer.Attribute("text").Value);
			}
			// The client takes a reply holding "html" for a captive portal's page: pad the XML until none shows.
			var text = answer.ToString(SaveOptions.DisableFormatting);
			var encoded = Encode(text);
			while (encoded.Contains("html", StringComparison.Ordinal))
			{
				text += " ";
				encoded = Encode(text);
			}
			return encoded;
		}

		private static int Side(string value) => int.TryParse(value, out var side) ? Math.Clamp(side, 1, 4096) : 1;

		/// <summary>A white 8-bit greyscale PNG of the given size.</summary>
		private static byte[] BlankPng(int width, int height)
		{
			var pixels = new MemoryStream();
			using (var zlib = new ZLibStream(pixels, CompressionLevel.Optimal, true))
			{
				var row = new byte[width + 1];
				Array.Fill(row, (byte)255, 1, width);
				for (var y = 0; y < height; y++)
				{
					zlib.Write(row);
				}
			}
			var header = new byte[13];
			BinaryPrimitives.WriteInt32BigEndian(header, width);
			BinaryPrimitives.WriteInt32BigEndian(header.AsSpan(4), height);
			header[8] = 8;
			var png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
			WriteChunk(png, "IHDR", header);
			WriteChunk(png, "IDAT", pixels.ToArray());
			WriteChunk(png, "IEND", Array.Empty<byte>());
			return png.ToArray();
		}

		private static void WriteChunk(Stream png, string type, byte[] data)
		{
			var chunk = new byte[data.Length + 12];
			BinaryPrimitives.WriteInt32BigEndian(chunk, data.Length);
			Encoding.ASCII.GetBytes(type, 0, 4, chunk, 4);
			data.CopyTo(chunk, 8);
			BinaryPrimitives.WriteUInt32BigEndian(chunk.AsSpan(data.Length + 8), Crc32(chunk, 4, data.Length + 4));
			png.Write(chunk);
		}

		private static uint Crc32(byte[] bytes, int start, int length)
		{
			var crc = 0xFFFFFFFFu;
			for (var i = start; i < start + length; i++)
			{
				crc ^= bytes[i];
				for (var bit = 0; bit < 8; bit++)
				{
					crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
				}
			}
			return ~crc;
		}
	}
}
