using System;
using System.Collections.Generic;

namespace Evvoto.Mobile.Core.Models.Api
{
    /// <summary>
    /// Reward definition. showOnMobile is the text "true" or "false", not a bool.
    /// </summary>
    public class ApiReward
    {
        public int rewardId { get; set; }
        public string type { get; set; }
        public string description { get; set; }
        public string customerDescription { get; set; }
        public string imageUrl { get; set; }
        public string promotionDetails { get; set; }
        public string showOnMobile { get; set; }
        public int? quantityRequired { get; set; }
        public DateTime? notificationStartDate { get; set; }
        public DateTime? notificationEndDate { get; set; }
        public DateTime? marketingStartDate { get; set; }
        public DateTime? marketingEndDate { get; set; }
        public DateTime createdAt { get; set; }
        public DateTime updatedAt { get; set; }
        public List<ApiRewardAttribute> rewardAttributes { get; set; }
    }

    public class ApiRewardAttribute
    {
        public int attributeId { get; set; }
        public string value { get; set; }
    }
}
