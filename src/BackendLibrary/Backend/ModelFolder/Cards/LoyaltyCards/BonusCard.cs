using System.Collections.Generic;
using BackendLibrary.Backend.EngineFolder;

namespace BackendLibrary.Backend.ModelFolder.Cards.LoyaltyCards
{
	/// <summary>The user's loyalty card; Rate is the points earned per currency unit spent.</summary>
	public class BonusCard : Card
	{
		public double Rate { get; set; }

		/// <summary>
		/// Validation with the bonus card at the till: the presents waiting for it become pendings
		/// and are synced.
		/// </summary>
		public void TeaspoonValidate()
		{
			lock (Model.Lock)
			{
				var model = Engine.Instance.Model;
				model.Pendings.AddRange(model.PendingsToValidateWithBonuscard);
				model.PendingsToValidateWithBonuscard = new List<Pending>();
				model.PendingsToValidateWithBonuscardCreationTimestamp = 0;
			}
			Engine.ScheduleSaveModelImmediately();
			Engine.ScheduleSync();
		}
	}
}
