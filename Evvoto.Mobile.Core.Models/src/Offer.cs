/*
 * Represents a reward offer for display. The constructor fixes most values, including layout hints
 * such as label column span, and computes IsAvailable once from the notification window. Marketing
 * dates and creation and update times are set afterwards. Equals compares only the offer id and
 * the update time.
 */
using System;
using System.Collections.Generic;

namespace Evvoto.Mobile.Core.Models
{
    public class Offer
    {
        #region Properties
        public int OfferId { get; set; }
        public string ImgSrc { get; }
        public string Description { get; }
        public int Redeemed { get; }
        public bool IsAmountRequired { get; }
        public int Required { get; }
        public int TotalFreeItems { get; }
        public int AvailableFreeItems { get; }
        public int LabelColumnSpan { get; }
        public string AmountRequiredText { get; }
        public string CustomerDescription { get; }
        public string AdditionalDescription { get; }
        public bool HasAdditionalDescription { get; }
        public string PromotionDetails { get; }
        /// <summary>
        /// The constructor does not set the marketing dates, so they stay null until assigned.
        /// </summary>
        public DateTime? MarketingStartDate { get; set; }
        public DateTime? MarketingEndDate { get; set; }
        public DateTime? NotificationStartDate { get; set; }
        public DateTime? NotificationEndDate { get; set; }
        public DateTime CreatedAt { get; set; }
        public DateTime UpdatedAt { get; set; }
        public List<int> Sites { get; }
        public List<int> Locations { get; }
        public bool IsAvailable { get; }
        #endregion

        /// <summary>
        /// The notification dates default to DateTime.MinValue; if the end is left at that default,
        /// IsAvailable is false because the end precedes now.
        /// </summary>
        public Offer(
            int offerId,
            string imgSrc,
            string description,
            int redeemed,
            bool isAmountRequired,
            int required,
            int labelColumnSpan,
            string amountRequieredText,
            string customerDescription,
            string additionalDescription,
            bool hasAdditionalDescription,
            List<int> sites,
            List<int> locations,
            int totalFreeItems,
            int availableFreeItems,
            string promotionDetails,
            DateTime notificationStartDate = default,
            DateTime notificationendDate = default
        )
        {
            OfferId = offerId;
            ImgSrc = imgSrc;
            Description = description;
            Redeemed = redeemed;
            IsAmountRequired = isAmountRequired;
            Required = required;
            LabelColumnSpan = labelColumnSpan;
            AmountRequiredText = amountRequieredText;
            CustomerDescription = customerDescription;
            AdditionalDescription = additionalDescription;
            HasAdditionalDescription = hasAdditionalDescription;
            Sites = sites;
            Locations = locations;
            TotalFreeItems = totalFreeItems;
            AvailableFreeItems = availableFreeItems;
            // The DateTime arguments convert implicitly to the nullable properties, so after
            // construction these are never null, though they may hold MinValue.
            NotificationStartDate = notificationStartDate;
            NotificationEndDate = notificationendDate;
            // Evaluated once, in local time: a window from yesterday to tomorrow gives true, but
            // the value does not change later as time passes.
            IsAvailable = notificationStartDate <= DateTime.Now && notificationendDate >= DateTime.Now;
            PromotionDetails = promotionDetails;
        }

        /// <summary>
        /// Offers are equal when OfferId and UpdatedAt match; the constructor never sets UpdatedAt,
        /// so until it is assigned, equality rests on the id alone.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (!(obj is Offer newObj)) return false;

            return OfferId.Equals(newObj.OfferId) && UpdatedAt.Equals(newObj.UpdatedAt);
        }
    }
}
