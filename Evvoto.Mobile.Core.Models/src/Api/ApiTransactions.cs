using System;
using System.Collections.Generic;

namespace Evvoto.Mobile.Core.Models.Api
{
    /// <summary>
    /// Transaction history of a card. The adjustment entries are kept as they arrive.
    /// </summary>
    public class ApiTransactions
    {
        public List<ApiRewardTransaction> rewardTransactions { get; set; }
        public object[] cardBalanceAdjustments { get; set; }
        public List<object> cardPointsAdjustments { get; set; }
    }

    /// <summary>
    /// One loyalty transaction of a card, also the reward transaction of an order. Totals, points
    /// and updatedAt are nullable; totalAmount is float while totalVat and totalDiscount are decimal.
    /// </summary>
    public class ApiRewardTransaction
    {
        public static IEqualityComparer<ApiRewardTransaction> RewardTransactionIdComparer { get; } = new RewardTransactionIdEqualityComparer();

        public int rewardTransactionId { get; set; }
        public string reference { get; set; }
        public int locationId { get; set; }
        public int siteId { get; set; }
        public int channelId { get; set; }
        public object deviceId { get; set; }
        public int userId { get; set; }
        public int cardId { get; set; }
        public object cardTypeId { get; set; }
        public int orderId { get; set; }
        public string firstName { get; set; }
        public string lastName { get; set; }
        public float? totalAmount { get; set; }
        public decimal totalVat { get; set; }
        public decimal? totalDiscount { get; set; }
        public int? totalPointsEarned { get; set; }
        public int? totalPointsRedeemed { get; set; }
        public int totalQty { get; set; }
        public int createdBy { get; set; }
        public int updatedBy { get; set; }
        public DateTime createdAt { get; set; }
        public DateTime? updatedAt { get; set; }
        public List<ApiRewardTransactionDetail> rewardTransactionDetails { get; set; }

        /// <summary>
        /// Two transactions are equal when they have the same rewardTransactionId.
        /// </summary>
        private sealed class RewardTransactionIdEqualityComparer : IEqualityComparer<ApiRewardTransaction>
        {
            public bool Equals(ApiRewardTransaction x, ApiRewardTransaction y)
            {
                if (ReferenceEquals(x, y))
                {
                    return true;
                }

                if (ReferenceEquals(x, null) || ReferenceEquals(y, null))
                {
                    return false;
                }

                return x.rewardTransactionId == y.rewardTransactionId;
            }

            public int GetHashCode(ApiRewardTransaction obj)
            {
                return obj.rewardTransactionId;
            }
        }
    }

    public class ApiRewardTransactionDetail
    {
        public string productDescription { get; set; }
        public double? price { get; set; }
    }
}
