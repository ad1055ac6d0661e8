// Stands in for the product's loyalty server: answers each request type from the partner data file
// and the state it keeps per client in memory.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Xml.Linq;

namespace LpServer
{
	/// <summary>Computes the answer to one decoded request; callers serialize calls.</summary>
	internal sealed class LpService
	{
		private static readonly string[] _identityKeys = { "phone", "email", "vk", "fb", "tw" };
		private readonly XElement _data;
		private readonly string _baseUrl;
		private readonly Dictionary<string, Client> _clients = new Dictionary<string, Client>();
		private long _publicIds;
		private long _messageIds;

		public LpService(string dataFile, string baseUrl)
		{
			_data = XElement.Load(dataFile);
			_baseUrl = baseUrl;
		}

		public string LastSmsCode { get; private set; }

		private static long Now => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();

		public static XElement Answer(string type, params object[] content) => new XElement("response", new XAttribute("type", type), content);

		public static XElement Error(string text) => Answer("error", A("text", text));

		public XElement Handle(string type, XElement r)
		{
			Client c = null;
			if (type != "register" && !_clients.TryGetValue((string)r.Attribute("client-id") ?? "", out c))
			{
				return Error("Unknown client id");
			}
			var lang = Language(c, r);
			switch (type)
			{
				case "register":
					return Register(r);
				case "get-languages":
					return Answer(type, A("text", Text(lang, "ASK_LANGUAGE")), _data.Element("languages").Elements());
				case "get-cities":
					return Answer(type, A("text", Text(lang, "ASK_CITY")), _data.Element("cities").Elements());
				case "change-language":
					return Choose(type, "languages", Int(r, "language-id"), id => c.Language = id);
				case "change-city":
					return Choose(type, "cities", Int(r, "city-id"), id => c.City = id);
				case "get-i18n":
					c.TextsLanguage = lang;
					return Answer(type, A("version", Texts(lang).Attribute("version").Value), A("language-id", lang), Texts(lang).Elements("text"));
				case "get-partner-info":
					c.PartnerInfoSent = true;
					var partner = _data.Element("partner");
					return Answer(type, new XElement("partner", partner.Attributes()), partner.Elements("question"));
				case "sync":
					return Sync(c, r, lang);
				case "sync-menu":
					c.MenuSent = true;
					return Answer(type, _data.Element("menu"));
				case "log":
					c.Logs.AddRange(r.Elements("log"));
					return Answer(type, A("accepted", true));
				case "check-promo-code":
					var result = CheckPromoCode(c, (string)r.Attribute("code"), out var points);
					return Answer(type, A("result", result), A("text", Text(lang, "PROMO_" + result.ToUpperInvariant(), points)), PhoneConfirmation(c));
				case "generate-invite-friend-promo-code":
					do
					{
						c.InviteCode = RandomNumberGenerator.GetInt32(100000, 1000000).ToString(CultureInfo.InvariantCulture);
					}
					while (IsPromoCode(c.InviteCode) || _clients.Values.Any(o => o != c && o.InviteCode == c.InviteCode));
					c.InviteTime = Now;
					c.InviteExpires = c.InviteTime + Int(_data, "invite-days") * 86400000L;
					return Answer(type, A("code", c.InviteCode), A("expires", c.InviteExpires));
				case "get-best2pay-token":
					return Answer(type, A("token", Token()));
				case "submit-form":
					return SubmitForm(c, r, lang);
				case "restore-account":
					return RestoreAccount(c, r, lang);
				case "request-phone-confirmation-sms-code":
					return RequestSmsCode(c, Identity("phone", (string)r.Attribute("phone")));
				case "confirm-phone":
					var confirmed = c.SmsCode != null && ((string)r.Attribute("code") ?? "").Trim() == c.SmsCode;
					if (confirmed)
					{
						c.Ids["phone"] = c.PendingPhone;
						c.PhoneConfirmed = true;
						c.SmsCode = null;
					}
					return Answer(type, A("status", confirmed ? "accepted" : "rejected"));
				case "get-personal-url-token":
					var token = Token();
					return Answer(type, A("token", token), A("url", _baseUrl + "/support?token=" + token));
				case "add-delivery-order":
					return AddDeliveryOrder(r, lang);
				default:
					return Error("Unknown request type " + type);
			}
		}

		private XElement Register(XElement r)
		{
			var keychain = (string)r.Element("device")?.Attribute("keychain");
			var earlier = string.IsNullOrEmpty(keychain) ? null : _clients.Values.FirstOrDefault(o => o.Keychain == keychain);
			var languages = _data.Element("languages").Elements().ToList();
			var cities = _data.Element("cities").Elements().ToList();
			var c = new Client
			{
				Id = Guid.NewGuid().ToString(),
				PublicId = ++_publicIds,
				Keychain = string.IsNullOrEmpty(keychain) ? Guid.NewGuid().ToString("N") : keychain,
				Created = earlier?.Created ?? Now,
				Language = languages.Count > 1 ? 0 : Int(languages[0], "id"),
				City = cities.Count > 1 ? 0 : Int(cities[0], "id"),
			};
			_clients[c.Id] = c;
			return Answer("register", A("accepted", true), A("rejected-reason", ""), A("client-id", c.Id), A("public-id", c.PublicId),
				A("server-time", Now), A("first-install", earlier == null), A("first-install-time", c.Created), A("keychain", c.Keychain),
				A("multi-language", languages.Count > 1), A("language-id", c.Language), A("multi-city", cities.Count > 1), A("city-id", c.City));
		}

		private XElement Choose(string type, string list, int id, Action<int> store)
		{
			if (!_data.Element(list).Elements().Any(e => Int(e, "id") == id))
			{
				return Error("Unknown id " + id + " in " + list);
			}
			store(id);
			return Answer(type);
		}

		private XElement Sync(Client c, XElement r, int lang)
		{
			var lastSync = Math.Min(Num(r, "last-sync"), c.LastSync);
			if (lastSync == 0)
			{
				c.Shown.Clear();
				c.SectionsSent = false;
			}
			foreach (var answer in r.Elements("message-answer"))
			{
				c.Answered.Add(Num(answer, "id"));
			}
			c.Feedback.AddRange(r.Elements("feedback"));
			var code = (string)r.Attribute("promo-code");
			if (!string.IsNullOrEmpty(code) && code != "0")
			{
				CheckPromoCode(c, code, out _);
			}
			if (lastSync == 0 || (string)r.Attribute("push-changed") == "true")
			{
				c.Push = (string)r.Attribute("push") == "true";
			}
			var response = Answer("sync");
			var removed = new List<XElement>();
			bool validatedPresent = false, validatedBonusCard = false;
			foreach (var pending in r.Elements("pending"))
			{
				var id = Num(pending, "id");
				var status = "accepted";
				if (!c.AppliedPendings.Contains(id))
				{
					var kind = ApplyPending(c, pending, lang, removed);
					validatedPresent |= kind == "redeem";
					validatedBonusCard |= kind == "sum";
					status = kind == null ? "rejected" : "accepted";
					if (kind != null)
					{
						c.AppliedPendings.Add(id);
					}
				}
				response.Add(new XElement("pending-response", A("id", id), A("status", status)));
			}
			var added = _data.Element("cards").Elements("card").Where(e => !c.UsedCoupons.Contains(Int(e, "id")) && c.Shown.Add(Int(e, "id"))).ToList();
			if (added.Count > 0)
			{
				response.Add(new XElement("cards", A("list", "shown-add"), added));
			}
			if (removed.Count > 0)
			{
				response.Add(new XElement("cards", A("list", "shown-remove"), removed));
			}
			response.Add(_data.Elements("bonus-card"), _data.Elements("discount-card"), _data.Elements("pay-with-points-card"));
			var sections = _data.Element("sections");
			if (!c.SectionsSent)
			{
				response.Add(new XElement("sections", A("list", "add"), sections.Elements("section")));
				c.SectionsSent = true;
			}
			foreach (var m in c.Messages.Where(m => !c.Answered.Contains(m.Id) && (!m.Sent || lastSync == 0)))
			{
				response.Add(m.Element);
				m.Sent = true;
			}
			if (lastSync == 0)
			{
				response.Add(_data.Element("features"));
			}
			foreach (var server in _data.Elements("image-server"))
			{
				response.Add(new XElement("image-server", A("url", server.Attribute("url").Value.Replace("{base}", _baseUrl)), server.Attribute("priority")));
			}
			foreach (var answer in c.Answers.Where(a => lastSync == 0 || a.Value.Time >= lastSync))
			{
				response.Add(new XElement("entered-answer", A("question-id", answer.Key), answer.Value.Text));
			}
			if (c.InviteCode != null && (lastSync == 0 || c.InviteTime >= lastSync))
			{
				response.Add(new XElement("invite-promo-code", A("code", c.InviteCode), A("expires", c.InviteExpires)));
			}
			response.Add(PhoneConfirmation(c));
			c.LastSync = Now;
			var hasDelivery = _data.Element("features").Elements().Any(f => (string)f.Attribute("name") == "delivery");
			response.Add(A("server-time", c.LastSync), A("wipe", 0), A("log-level", Int(_data, "log-level")), A("points", c.Points),
				A("start-present-id", 0), A("can-use-start-present", false), A("cant-use-start-present-reason", ""),
				A("user-validated-present", validatedPresent), A("user-validated-bonus-card", validatedBonusCard),
				A("ask-market-feedback", c.Credits >= 2 && c.Feedback.Count == 0), A("push", c.Push),
				A("promo-code-enabled", c.UsedCodes.Count == 0 && _data.Element("promo-codes").HasElements),
				A("text-ask-promo-code", Text(lang, "PROMO_ASK")), A("text-have-promo-code", Text(lang, "PROMO_HAVE")),
				A("update-texts", c.TextsLanguage != lang), A("update-partner-info", !c.PartnerInfoSent), A("update-menu", hasDelivery && !c.MenuSent),
				A("wp-section", Int(sections, "wp")), A("offers-section", Int(sections, "offers")), A("presents-section", Int(sections, "presents")));
			return response;
		}

		/// <summary>Applies one pending to the client; returns its type, or null when it is rejected.</summary>
		private string ApplyPending(Client c, XElement pending, int lang, List<XElement> removed)
		{
			var type = (string)pending.Attribute("type");
			var cardId = Int(pending, "card-id");
			if (type == "sum")
			{
				var text = ((string)pending.Attribute("sum") ?? "").Replace(',', '.');
				if (!decimal.TryParse(text, NumberStyles.Number, CultureInfo.InvariantCulture, out var sum) || sum <= 0)
				{
					return null;
				}
				var bonusCard = _data.Element("bonus-card")?.Element("card");
				var payCard = _data.Element("pay-with-points-card")?.Element("card");
				if (bonusCard != null && Int(bonusCard, "id") == cardId)
				{
					var points = (int)Math.Floor(sum * Rate(bonusCard));
					c.Points += points;
					c.Credits++;
					c.Messages.Add(new Message(++_messageIds, points, Text(lang, "POINTS_CREDITED", points)));
					return type;
				}
				var cost = payCard != null && Int(payCard, "id") == cardId ? (int)Math.Ceiling(sum * Rate(payCard)) : int.MaxValue;
				if (cost > c.Points)
				{
					return null;
				}
				c.Points -= cost;
				return type;
			}
			var card = _data.Element("cards").Elements("card").Where(e => (string)e.Attribute("kind") is "present" or "coupon")
				.Concat(_data.Element("menu").Elements("item").Where(e => (string)e.Attribute("type") == "Present"))
				.FirstOrDefault(e => Int(e, "id") == cardId);
			if (type != "redeem" || card == null || Int(card, "price") > c.Points || c.UsedCoupons.Contains(cardId))
			{
				return null;
			}
			c.Points -= Int(card, "price");
			if ((string)card.Attribute("kind") == "coupon")
			{
				c.UsedCoupons.Add(cardId);
				c.Shown.Remove(cardId);
				removed.Add(card);
			}
			return type;
		}

		private string CheckPromoCode(Client c, string code, out int points)
		{
			points = 0;
			code = (code ?? "").Trim();
			// Malformed: not digits, or of a length that neither a partner code nor an invite code has.
			if (code.Length == 0 || !code.All(ch => ch >= '0' && ch <= '9')
				|| (code.Length != 6 && _data.Element("promo-codes").Elements().All(e => ((string)e.Attribute("code")).Length != code.Length)))
			{
				return "retry";
			}
			var known = _data.Element("promo-codes").Elements().FirstOrDefault(e => (string)e.Attribute("code") == code);
			var inviter = _clients.Values.FirstOrDefault(o => o != c && o.InviteCode == code && o.InviteExpires > Now);
			if (c.UsedCodes.Contains(code) || (known == null && inviter == null))
			{
				return "rejected";
			}
			points = known != null ? Int(known, "points") : Int(_data, "invite-points");
			c.UsedCodes.Add(code);
			c.Points += points;
			return "accepted";
		}

		private XElement SubmitForm(Client c, XElement r, int lang)
		{
			var form = _data.Element("cards").Elements("card")
				.FirstOrDefault(e => (string)e.Attribute("kind") == "form" && Int(e, "id") == Int(r, "card-id"));
			if (form == null)
			{
				return Error("Unknown form card " + Int(r, "card-id"));
			}
			var answers = new Dictionary<int, string>();
			foreach (var answer in r.Elements("answer"))
			{
				answers[Int(answer, "question-id")] = answer.Value.Trim();
			}
			var questions = form.Elements("question").ToList();
			var complete = questions.All(q => answers.TryGetValue(Int(q, "id"), out var a) && a.Length > 0);
			if (complete)
			{
				foreach (var q in questions)
				{
					var answer = answers[Int(q, "id")];
					c.Answers[Int(q, "id")] = (answer, Now);
					if ((string)q.Attribute("type") == "EditEmail")
					{
						c.Ids["email"] = Identity("email", answer);
					}
				}
			}
			return Answer("submit-form", A("success", complete), A("text", Text(lang, complete ? "FORM_OK" : "FORM_MISSING")));
		}

		private XElement RestoreAccount(Client c, XElement r, int lang)
		{
			var given = _identityKeys.Select(k => (Key: k, Value: Identity(k, (string)r.Attribute(k)))).Where(g => g.Value.Length > 0).ToList();
			var other = _clients.Values.Where(o => o != c && given.Any(g => o.Ids.TryGetValue(g.Key, out var v) && v == g.Value))
				.OrderByDescending(o => o.Points).FirstOrDefault();
			foreach (var g in given)
			{
				c.Ids.TryAdd(g.Key, g.Value);
			}
			if (other == null)
			{
				return Answer("restore-account", A("success", false), A("text", Text(lang, "RESTORE_FAIL")));
			}
			var moved = other.Points;
			c.Points += moved;
			other.Points = 0;
			return Answer("restore-account", A("success", true), A("text", Text(lang, "RESTORE_OK", moved)));
		}

		private XElement RequestSmsCode(Client c, string phone)
		{
			var status = "accepted";
			if (phone.Length == 0 || ++c.SmsRequests > 5)
			{
				status = "use-techsupport";
			}
			else if (_clients.Values.Any(o => o != c && o.PhoneConfirmed && o.Ids.GetValueOrDefault("phone") == phone))
			{
				status = "phone-exists";
			}
			else
			{
				c.PendingPhone = phone;
				c.SmsCode = LastSmsCode = RandomNumberGenerator.GetInt32(10000).ToString("D4", CultureInfo.InvariantCulture);
				Console.WriteLine("SMS code for +" + phone + ": " + c.SmsCode);
			}
			return Answer("request-phone-confirmation-sms-code", A("status", status));
		}

		private XElement AddDeliveryOrder(XElement r, int lang)
		{
			int count = 0, total = 0;
			foreach (var line in r.Elements("item"))
			{
				var item = _data.Element("menu").Elements("item")
					.FirstOrDefault(e => Int(e, "id") == Int(line, "id") && (string)e.Attribute("type") == "MenuItem");
				if (item != null && Int(line, "count") > 0)
				{
					count += Int(line, "count");
					total += Int(line, "count") * Int(item, "price");
				}
			}
			var text = count > 0 ? Text(lang, "ORDER_OK", count, total, _data.Element("partner").Attribute("currency").Value) : Text(lang, "ORDER_EMPTY");
			return Answer("add-delivery-order", A("accepted", count > 0), A("text", text));
		}

		private XElement PhoneConfirmation(Client c) => new XElement("phone-confirmation", A("confirmed", c.PhoneConfirmed),
			A("phone", c.Ids.GetValueOrDefault("phone") ?? ""), A("required", (string)_data.Attribute("phone-required") == "true"));

		private bool IsPromoCode(string code) => _data.Element("promo-codes").Elements().Any(e => (string)e.Attribute("code") == code);

		private int Language(Client c, XElement r)
		{
			var ids = _data.Element("languages").Elements().Select(e => Int(e, "id")).ToList();
			var asked = Int(r, "language");
			return ids.Contains(asked) ? asked : c != null && ids.Contains(c.Language) ? c.Language : ids[0];
		}

		private XElement Texts(int lang) => _data.Elements("texts").FirstOrDefault(t => Int(t, "language-id") == lang) ?? _data.Element("texts");

		private string Text(int lang, string key, params object[] args)
		{
			var format = (string)Texts(lang).Elements("server-text").FirstOrDefault(e => (string)e.Attribute("key") == key) ?? key;
			return string.Format(CultureInfo.InvariantCulture, format, args);
		}

		private static string Identity(string key, string value)
		{
			value = (value ?? "").Trim();
			return key == "phone" ? new string(value.Where(char.IsAsciiDigit).ToArray()) : key == "email" ? value.ToLowerInvariant() : value;
		}

		private static string Token() => Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant();

		private static decimal Rate(XElement card) => decimal.Parse((string)card.Attribute("rate") ?? "0", CultureInfo.InvariantCulture);

		private static XAttribute A(string name, object value) => new XAttribute(name, value);

		private static int Int(XElement e, string name) => (int)Num(e, name);

		private static long Num(XElement e, string name) => long.TryParse((string)e.Attribute(name), NumberStyles.Integer, CultureInfo.InvariantCulture, out var v) ? v : 0;

		private sealed class Message
		{
			public Message(long id, int points, string text)
			{
				Id = id;
				Element = new XElement("message", A("id", id), A("logic-type", "ServerText"), A("card-id", 0), A("points", points), text);
			}

			public long Id { get; }
			public XElement Element { get; }
			public bool Sent { get; set; }
		}

		private sealed class Client
		{
			public string Id, Keychain, PendingPhone, SmsCode, InviteCode;
			public long PublicId, Created, InviteTime, InviteExpires, LastSync;
			public int Points, Language, City, TextsLanguage, Credits, SmsRequests;
			public bool Push, PhoneConfirmed, PartnerInfoSent, MenuSent, SectionsSent;
			public readonly Dictionary<string, string> Ids = new Dictionary<string, string>();
			public readonly Dictionary<int, (string Text, long Time)> Answers = new Dictionary<int, (string Text, long Time)>();
			public readonly HashSet<int> Shown = new HashSet<int>(), UsedCoupons = new HashSet<int>();
			public readonly HashSet<long> Answered = new HashSet<long>(), AppliedPendings = new HashSet<long>();
			public readonly HashSet<string> UsedCodes = new HashSet<string>();
			public readonly List<Message> Messages = new List<Message>();
			public readonly List<XElement> Feedback = new List<XElement>(), Logs = new List<XElement>();
		}
	}
}
