/*
 * Holds a code issued for a card, with a master flag, its expiry time and timestamps.
 */
using System;

namespace Evvoto.Mobile.Core.Models.Api
{
	public class ApiCardRequestCode
	{
		public int cardId { get; set; }
		public string code { get; set; }
		public bool master { get; set; }
		public DateTime expiresIn { get; set; }
		public DateTime createdAt { get; set; }
		public DateTime updatedAt { get; set; }
	}
}
