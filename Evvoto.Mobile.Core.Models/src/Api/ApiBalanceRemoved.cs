/*
 * Flat data holder for a card's state: type, enabled flag, expiry, integer points, decimal amount,
 * security code, and creator and updater ids with their timestamps.
 */
using System;

namespace Evvoto.Mobile.Core.Models.Api
{
	public class ApiBalanceRemoved
	{
		public int cardId { get; set; }
		public string data { get; set; }
		public int cardTypeId { get; set; }
		public bool enabled { get; set; }
		public DateTime expires { get; set; }
		public int points { get; set; }
		public decimal amount { get; set; }
		public string securityCode { get; set; }
		public int createdBy { get; set; }
		public int updatedBy { get; set; }
		public DateTime createdAt { get; set; }
		public DateTime updatedAt { get; set; }
	}
}
