/*
 * Turns raw reward lists into Offer objects for the current user. Execute loads the user's
 * location and every location in full. It then drops rewards that fail the mobile,
 * welcome-redemption, site and segment checks. Each remaining Offer is built from the matching
 * card reward, the reward's Location attributes and the helpers below, which work out progress
 * toward the required quantity and split the customer description.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Evvoto.Chupacabra;

using Evvoto.Mobile.Core.Interfaces;
using Evvoto.Mobile.Core.Interfaces.Features;
using Evvoto.Mobile.Core.Models;
using Evvoto.Mobile.Core.Models.Api;

using I18NPortable;
using Newtonsoft.Json;
using Splat;

namespace Evvoto.Mobile.Core.Features
{
    public class FeatureOfferGetOffersByLocation : CancellableFeature, IFeatureOfferGetOffersByLocation
    {
        private readonly IChupacabraService _chupacabraService;
        private readonly ILocationService _locationService;
        private readonly IUserService _userService;

        public FeatureOfferGetOffersByLocation(IChupacabraService chupacabraService = null, ILocationService locationService = null, IUserService userService = null)
        {
            _chupacabraService = chupacabraService ?? Splat.Locator.Current.GetService<IChupacabraService>();
            _locationService   = locationService   ?? Splat.Locator.Current.GetService<ILocationService>();
            _userService       = userService       ?? Splat.Locator.Current.GetService<IUserService>();
        }

        public async Task<List<Offer>> Execute(List<ApiReward> rewards, List<ApiCardReward> cardRewards, List<ApiCardReward> activeRewards)
        {
            // The user's own location supplies the site codes that the site check below compares
            // against.
            var location = await _locationService.Get(_userService.LocationId);
            var all      = await _locationService.GetAll();
            var fullLocations = new List<ApiLocation>();

            // Each location is fetched again by id, one request after another, and these full
            // results are what the site-id matching in Select searches.
            foreach (var item in all)
            {
                var cloc = await _locationService.Get(item.locationId);
                fullLocations.Add(cloc);
            }

            return rewards.Where(reward =>
                    {
                        if (reward.showOnMobile.Equals("true") && reward != null)
                        {

                            // A WELCOME reward is dropped once any active card reward with the
                            // same id has at least one free item redeemed.
                            if (!(reward.type == "WELCOME" && activeRewards.Any(fromcard => fromcard.rewardId == reward.rewardId && fromcard.freeItemsRedeemed > 0)))
                            {
                                if (reward.rewardAttributes != null && reward.rewardAttributes.Any())
                                {
                                    // A reward is kept when no attribute has the value "site" or
                                    // none matches a site code of the user's location, and also
                                    // when no attribute has the value "segment" or none is linked
                                    // to the card. Comparisons are lower-cased, so values "site"
                                    // and "abc" with a location site coded "ABC" drop the reward.
                                    // The segment clause waits synchronously on the Result of
                                    // AnyAsync.
                                    return (!reward.rewardAttributes.Any(att => att.value.ToLower() == ("site")) || !reward.rewardAttributes.Any(att => location.Sites.Any(site => site.code?.ToLower() == att.value.ToLower()))) &&
                                           (!reward.rewardAttributes.Any(att => att.value.ToLower() == "segment") || !reward.rewardAttributes.AnyAsync(async att => await IsSegmentLinkedToCard(att)).Result);
                                }

                                // A reward with no attributes has no site or segment to leave it out.
                                return true;
                            }
                        }

                        return false;
                    })
                    .Select(reward =>
                    {
                        // The first card reward with the same id supplies the purchase count. With
                        // none, the count stays 0 and the free-item values below fall back to 0.
                        var cardReward = cardRewards.FirstOrDefault(x => x.rewardId.Equals(reward.rewardId));

                        var cardRewardBought = 0;

                        if (cardReward != null)
                        {
                            cardRewardBought = cardReward.numberPurchased;
                        }

                        var locationsForReward = new List<int>();

                        var locationIds = new List<int>();

                        if (reward.rewardAttributes?.Any(x => x.attributeId == (int)RewardAttributes.Location) == true)
                        {
                            foreach (var item in reward.rewardAttributes)
                            {
                                if (item.attributeId == (int)RewardAttributes.Location && !string.IsNullOrEmpty(item.value))
                                {
                                    // int.Parse throws on a non-empty value that is not an
                                    // integer.
                                    locationsForReward.Add(int.Parse(item.value));
                                }
                            }
                        }

                        foreach (var item in fullLocations)
                        {
                            // The query is lazy, so the Contains check sees ids added in earlier
                            // passes and each location id is added at most once. Location
                            // attribute values are compared against site ids here, so ids 5 and 7
                            // with a location holding sites 5 and 7 add that location once.
                            foreach (var item2 in from site in locationsForReward where item.Sites.Select(x => x.siteId).Any(x => x == site) where !locationIds.Contains(item.locationId) select site)
                            {
                                locationIds.Add(item.locationId);
                            }
                        }

                        // A missing image URL falls back to "logo.png". The redeemed count is
                        // computed once for the Offer and again for its progress text.
                        return new Offer(reward.rewardId, string.IsNullOrEmpty(reward.imageUrl) ? "logo.png" : reward.imageUrl, reward.description, GetQuantityRedeemedForCurrentReward(
                            reward.quantityRequired.GetValueOrDefault(), cardRewardBought), reward.quantityRequired > 0, reward.quantityRequired.GetValueOrDefault(), 2, AmountRequiredText(GetQuantityRedeemedForCurrentReward(reward.quantityRequired.GetValueOrDefault(), cardRewardBought), reward.quantityRequired.GetValueOrDefault()), reward.customerDescription, AditionalDescription(reward), HasAditionalDescription(reward), locationsForReward, locationIds, cardReward?.totalFreeItems ?? 0, cardReward?.availableFreeItems ?? 0, reward.promotionDetails, reward.notificationStartDate.GetValueOrDefault(), reward.notificationEndDate.GetValueOrDefault())
                        {
                            MarketingStartDate = reward.marketingStartDate, MarketingEndDate = reward.marketingEndDate, CreatedAt = reward.createdAt, UpdatedAt = reward.updatedAt
                        };
                    })
                    .ToList();
        }

        /// <summary>
        /// A null attribute, or a value that is not an integer or is 0, returns false without
        /// calling the service; otherwise the linked field of the response is returned.
        /// </summary>
        private async Task<bool> IsSegmentLinkedToCard(ApiRewardAttribute attribute)
        {
            if(attribute == null)
                return false;

            var isLinked = false;
            int.TryParse(attribute.value, out var segment);
            if (segment != 0)
            {
                isLinked = JsonConvert.DeserializeAnonymousType(await _chupacabraService.IsSegmentLinkedToCard(segment, _userService.CardId, CancellationToken.Token), new { linked = false }).linked;
            }

            return isLinked;
        }

        /// <summary>
        /// Gives progress within the current cycle of purchases. With total 5, bought 3 gives 3,
        /// bought 5 gives 0, bought 12 gives 12 - 5*2 = 2, and bought 10 leaves remainder 0 so it
        /// gives 5. A total of 0 returns 0 before the division.
        /// </summary>
        private int GetQuantityRedeemedForCurrentReward(int total, int quantityBought)
        {
            if (total == quantityBought || total == 0)
            {
                return 0;
            }

            if (quantityBought < total)
            {
                return quantityBought;
            }

            var multiple             = quantityBought / total;
            var quantityBasedOnTotal = quantityBought - (total * multiple);

            return quantityBasedOnTotal == 0 ? total : quantityBasedOnTotal;
        }

        /// <summary>
        /// With redeemed 2 and required 5 the text is the ItemsToGo translation given 3; when the
        /// two are equal it is ClaimFreeItem.
        /// </summary>
        private string AmountRequiredText(int redeemed, int required) => redeemed != required ? ("Offers.ItemsToGo").Translate(required - redeemed) : ("Offers.ClaimFreeItem").Translate();

        private string AditionalDescription(ApiReward reward)
        {
            if (string.IsNullOrEmpty(reward.customerDescription))
            {
                return "";
            }

            if (!HasAditionalDescription(reward))
            {
                return "";
            }

            var array = reward.customerDescription.Split('|');

            // Only the segment after the first '|' is returned, so "a|b|c" gives "b".
            return array[1];
        }

        private bool HasAditionalDescription(ApiReward reward)
        {
            if (string.IsNullOrEmpty(reward.customerDescription))
            {
                return false;
            }

            return reward.customerDescription.Contains("|");
        }
    }
}
