using System;
using BackendLibrary.Backend.ModelFolder;

namespace BackendLibrary.Backend.EngineFolder
{
	/// <summary>
	/// Time on the server's clock, expired cards and leaving the loading screen.
	/// </summary>
	public static class EngineUtils
	{
		/// <summary>
		/// Now in Unix ms on the server's clock (the device clock less the model's measured difference).
		/// </summary>
		public static long CurrentTimestampMilis
		{
			get
			{
				long timeDiff = Engine.Instance.Model?.TimeDiffClientServer ?? 0;
				return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() - timeDiff;
			}
		}

		/// <summary>
		/// Measures the device clock against the server time of an answer.
		/// </summary>
		public static void CorrectTime(long currentServerTimestamp)
		{
			if (currentServerTimestamp > 0)
			{
				Engine.Instance.Model.TimeDiffClientServer = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() - currentServerTimestamp;
			}
		}

		/// <summary>
		/// Drops shown and hidden cards whose expiration time has passed.
		/// </summary>
		public static void FilterExpiredCards()
		{
			long now = CurrentTimestampMilis;
			lock (Model.Lock)
			{
				Model model = Engine.Instance.Model;
				model.ShownCards.RemoveAll(card => card.ExpirationTimestamp > 0 && card.ExpirationTimestamp < now);
				model.HiddenCards.RemoveAll(card => card.ExpirationTimestamp > 0 && card.ExpirationTimestamp < now);
			}
		}

		public static void NavigateFromLoadingScreen()
		{
			LpBackend.Instance.Frontend.ShowMainScreen();
		}
	}
}
