using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Backend.ModelFolder;
using BackendLibrary.Backend.ModelFolder.Questions;
using BackendLibrary.LogFolder;
using BackendLibrary.PlatformConfiguration;

namespace BackendLibrary.Backend.Network.Requests
{
	/// <summary>
	/// Base of the XML requests: the common &lt;request&gt; header and the exception guard.
	/// </summary>
	public abstract class Request
	{
		private readonly string _type;

		protected Request(string type)
		{
			_type = type;
		}

		protected static Model Model => Engine.Instance.Model;

		protected static IPlatformConfiguration Platform => LpBackend.Instance.PlatformConfiguration;

		/// <summary>
		/// The request document, or null (logged) when building it failed.
		/// </summary>
		public string GenerateRequestAndCatchExceptions()
		{
			try
			{
				return Build().ToString(SaveOptions.DisableFormatting);
			}
			catch (Exception e)
			{
				LpLogger.LOG_E("Could not generate " + _type + " request", e);
				return null;
			}
		}

		/// <summary>
		/// The root element with the common header; subclasses add their own content to it.
		/// </summary>
		protected virtual XElement Build()
		{
			return new XElement("request",
				Attr("type", _type),
				Attr("client-id", Model.ClientId),
				Attr("partner-id", Platform.PartnerId),
				Attr("protocol-version", Platform.ProtocolVersion),
				Attr("platform", Platform.PlatformNumber),
				Attr("app-version", Platform.ApplicationVersion),
				Attr("language", Model.SelectedLanguageId));
		}

		/// <summary>
		/// An attribute; null is written as an empty value.
		/// </summary>
		protected static XAttribute Attr(string name, object value)
		{
			return new XAttribute(name, value ?? "");
		}

		protected static XElement With(XElement root, params object[] content)
		{
			root.Add(content);
			return root;
		}

		/// <summary>
		/// One &lt;answer question-id&gt; element per question.
		/// </summary>
		protected static IEnumerable<XElement> Answers(IEnumerable<Question> questions)
		{
			return questions?.Select(q => new XElement("answer", Attr("question-id", q.Id), q.Answer ?? ""));
		}
	}
}
