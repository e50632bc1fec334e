/*
 * Holds a card's progress toward one reward: purchases counted against the quantity required, and
 * the free items earned, redeemed and still available.
 */
using System;

namespace Evvoto.Mobile.Core.Models.Api
{
	public class ApiCardReward
	{
		public int rewardId { get; set; }
		public int cardId { get; set; }
		public DateTime dateLastRedemption { get; set; }
		public int numberPurchased { get; set; }
		public int quantityRequired { get; set; }
		public int totalFreeItems { get; set; }
		public int freeItemsRedeemed { get; set; }
		public int availableFreeItems { get; set; }
		public int? createdBy { get; set; }
		public int? updatedBy { get; set; }
		public string description { get; set; }
		public string customerDescription { get; set; }
		public string imageUrl { get; set; }
		public DateTime createdAt { get; set; }
		public DateTime updatedAt { get; set; }
		/// <summary>
		/// The full card and reward objects nest here beside the plain cardId and rewardId keys.
		/// </summary>
		public ApiCard card { get; set; }
		public ApiReward reward { get; set; }
	}

}
