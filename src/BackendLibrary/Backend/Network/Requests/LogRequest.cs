using System.Linq;
using System.Xml.Linq;
using BackendLibrary.LogFolder;

namespace BackendLibrary.Backend.Network.Requests
{
	/// <summary>
	/// Uploads log items on behalf of the given client id.
	/// </summary>
	public class LogRequest : Request
	{
		private readonly LogItem[] _logs;
		private readonly string _clientId;

		/// <summary>
		/// The second argument is not used (callers pass null).
		/// </summary>
		public LogRequest(LogItem[] logs, object reserved, string clientId) : base(GetMethodName())
		{
			_logs = logs;
			_clientId = clientId;
		}

		public static string GetMethodName() => "log";

		protected override XElement Build()
		{
			var root = base.Build();
			root.SetAttributeValue("client-id", _clientId ?? "");
			return With(root, _logs.Select(l => new XElement("log", Attr("time", l.Timestamp), Attr("level", (int)l.Level),
				Attr("client-id", l.ClientId ?? _clientId), l.Text ?? "")));
		}
	}
}
