/*
 * Builds the current user's offer list as an observable that emits the cached list, if there is
 * one, and then a freshly built list. Fetch pulls three reward lists from the Chupacabra service
 * and records when it ran. It then passes the lists to the location-based offer builder, which is
 * resolved through Splat. The fresh list is written back under the same user-keyed cache entry
 * that the first read uses. The cache read and the fetch both start when Execute is called, and
 * Concat only sets the order subscribers see.
 */
using System;
using System.Collections.Generic;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;
using Evvoto.Chupacabra;
using Evvoto.Mobile.Core.Interfaces;
using Evvoto.Mobile.Core.Interfaces.Features;
using Evvoto.Mobile.Core.Models;
using Evvoto.Mobile.Core.Models.Api;
using Newtonsoft.Json;
using Splat;

namespace Evvoto.Mobile.Core.Features
{
    public class FeatureOfferGetAndFetchAll : CancellableFeature, IFeatureOfferGetAndFetchAll
    {
        private readonly ICacheService _cacheService;
        private readonly IUserService _userService;
        private readonly IChupacabraService _chupacabraService;
        /// <summary>
        /// Resolved from the Splat locator each time it is accessed rather than held in a field.
        /// </summary>
        private IFeatureOfferGetOffersByLocation _getAll => Locator.Current.GetService<IFeatureOfferGetOffersByLocation>();

        public FeatureOfferGetAndFetchAll(
            ICacheService cacheService = null,
            IUserService userService = null,
            IChupacabraService chupacabraService = null)
        {
            _cacheService      = cacheService      ?? Locator.Current.GetService<ICacheService>();
            _userService       = userService       ?? Locator.Current.GetService<IUserService>();
            _chupacabraService = chupacabraService ?? Locator.Current.GetService<IChupacabraService>();
        }

        public IObservable<List<Offer>> Execute()
        {
            var fromCache = Task.Run(() => _cacheService.Get<List<Offer>>(CacheKeys.UserOffers(_userService.UserId))).ToObservable().Where(x => x != null);
            var fetch = Fetch().ToObservable().Do(x =>
            {
                if (x != null) _cacheService.Set(CacheKeys.UserOffers(_userService.UserId), JsonConvert.SerializeObject(x));
            });
            // Subscribers share one subscription through the ReplaySubject, so a subscriber that
            // joins late still receives the lists already emitted.
            return fromCache.Concat(fetch).Multicast(new ReplaySubject<List<Offer>>()).RefCount();
        }

        private async Task<List<Offer>> Fetch()
        {
            // A negative card id yields an empty list, which is not null, so Execute still writes
            // it over the user's cached offers.
            if (_userService.CardId < 0)
                return new List<Offer>();

            var rewardsJson        = await _chupacabraService.GetMobileRewards(CancellationToken.Token);
            var cardRewardsJson    = await _chupacabraService.GetRewardsByCardId(_userService.CardId, CancellationToken.Token);
            var activeRewardsJson  = await _chupacabraService.GetActiveRewards(_userService.SiteId, _userService.CardId, CancellationToken.Token);

            var rewards       = JsonConvert.DeserializeObject<List<ApiReward>>(rewardsJson);
            var cardRewards   = JsonConvert.DeserializeObject<List<ApiCardReward>>(cardRewardsJson);
            var activeRewards = JsonConvert.DeserializeObject<List<ApiCardReward>>(activeRewardsJson);
            
            // Stored before offers are built, so the timestamp is written even if the builder
            // fails.
            _cacheService.Set(CacheKeys.UserOffersUpdated(_userService.UserId), JsonConvert.SerializeObject(DateTime.Now));

            return await _getAll.Execute(rewards, cardRewards, activeRewards);
        }
    }
}
