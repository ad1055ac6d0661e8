// Stands in for the Xamarin.Insights analytics service: it keeps the initialization and the user's
// identity in memory and sends nothing over the network.
using System;
using System.Collections.Generic;

namespace Xamarin
{
	/// <summary>Crash and usage reporting; the stand-in only remembers who the user is.</summary>
	public static class Insights
	{
		private static readonly Dictionary<string, string> _traits = new Dictionary<string, string>();

		public static bool IsInitialized { get; private set; }

		/// <summary>The id given to the last Identify call.</summary>
		public static string UserId { get; private set; }

		public static void Initialize(string apiKey, Android.Content.Context appContext)
		{
			if (string.IsNullOrEmpty(apiKey))
			{
				throw new ArgumentException("An API key is required", nameof(apiKey));
			}
			IsInitialized = true;
		}

		/// <summary>Sets the user's id and one trait of the user.</summary>
		public static void Identify(string uid, string key, string value)
		{
			lock (_traits)
			{
				UserId = uid;
				_traits[key] = value;
			}
		}

		public static string GetTrait(string key)
		{
			lock (_traits)
			{
				return _traits.TryGetValue(key, out string value) ? value : null;
			}
		}
	}
}
