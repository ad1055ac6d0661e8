/*
 * Builds the sync request from the model. It adds attributes for the last server sync time, promo
 * code and push setting, then one child element per pending, feedback record and answered message
 * id.
 */
using System.Linq;
using System.Xml.Linq;

namespace BackendLibrary.Backend.Network.Requests
{
	/// <summary>
	/// Sends what the model holds for the server: pendings, feedback, promo code, push setting and
	/// answered messages.
	/// </summary>
	public class SyncRequest : Request
	{
		public SyncRequest()
			: base("sync")
		{
		}

		protected override XElement Build()
		{
			var model = Model;
			// LINQ to XML ignores null content, so a null list adds no elements. A null feedback
			// Text is written as empty element text.
			return With(base.Build(),
				Attr("last-sync", model.LastSyncTimestampServer),
				Attr("promo-code", model.EnteredPromoCode),
				Attr("push", model.SubscriptionToPush),
				Attr("push-changed", model.IsSubscriptionToPushChanged),
				model.Pendings?.Select(p => new XElement("pending", Attr("id", p.Id), Attr("type", p.Type),
					Attr("card-id", p.CardId), Attr("sum", p.Sum), Attr("timestamp", p.Timestamp))),
				model.FeedbackRecords?.Select(f => new XElement("feedback", Attr("rating", f.Rating), Attr("type", f.Type),
					Attr("timestamp", f.Timestamp), f.Text ?? "")),
				model.AnsweredMessageIds?.Select(id => new XElement("message-answer", Attr("id", id))));
		}
	}
}
