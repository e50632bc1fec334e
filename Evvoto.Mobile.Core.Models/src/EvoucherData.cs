/*
 * Holds one e-voucher record: user, card, voucher, unit price, tickets remaining, app version and
 * timestamps. Each new instance gets its own identifiers.
 */
using System;

namespace Evvoto.Mobile.Core.Models {
	public class EvoucherData {
		public string Id { get; set; }
		public string TransactionId { get; set; }
		public int UserId { get; set; }
		public decimal UnitPrice { get; set; }
		public int ChannelId { get; set; }
		public DateTimeOffset CreatedAt { get; set; }
		public int UserCardId { get; set; }
		public int VoucherId { get; set; }
		public int TicketsRemaining { get; set; }
		public string AppVersion { get; set; }
		public string AppVersionBuild { get; set; }
		public DateTimeOffset LastConnection { get; set; }

		public EvoucherData() {
			// Both ids are fresh GUIDs; the D format and the parameterless ToString give the same
			// hyphenated 36-character form.
			Id = Guid.NewGuid().ToString("D");
			TransactionId = Guid.NewGuid().ToString();
		}
	}
}
