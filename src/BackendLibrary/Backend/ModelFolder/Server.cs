using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;

namespace BackendLibrary.Backend.ModelFolder
{
	/// <summary>
	/// A loyalty server's addresses. The release one is taken from the LP_SERVER_URL environment
	/// variable, else the product's release address.
	/// </summary>
	public class Server
	{
		public static Server RELEASE_SERVER { get; } = new Server(Environment.GetEnvironmentVariable("LP_SERVER_URL"));

		private static readonly Server[] _knownServers = { RELEASE_SERVER };
		private string _ipUrlPost;

		private Server(string baseUrl)
		{
			UrlGet = (string.IsNullOrWhiteSpace(baseUrl) ? "http://rewards-app.example" : baseUrl.Trim()).TrimEnd('/');
			UrlPost = UrlGet + "/lp";
		}

		public string UrlGet { get; }
		public string UrlPost { get; }

		/// <summary>UrlPost with the host replaced by its IPv4 address; UrlPost itself when it can't be resolved.</summary>
		public string IpUrlPost
		{
			get { return _ipUrlPost ?? (_ipUrlPost = ResolveIpUrl()); }
		}

		/// <summary>The known server whose UrlGet is url, else the release server.</summary>
		public static Server GetServerByUrl(string url)
		{
			return _knownServers.FirstOrDefault(server => server.UrlGet == url) ?? RELEASE_SERVER;
		}

		private string ResolveIpUrl()
		{
			try
			{
				var builder = new UriBuilder(UrlPost);
				var address = Dns.GetHostAddresses(builder.Host).FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork);
				if (address == null)
				{
					return UrlPost;
				}
				builder.Host = address.ToString();
				return builder.Uri.ToString().TrimEnd('/');
			}
			catch (Exception e) when (e is SocketException || e is ArgumentException || e is UriFormatException)
			{
				return UrlPost;
			}
		}
	}
}
