/*
 * Feeds the offers tab from a cache of offers keyed by OfferId. The bound Offers view is narrowed
 * by a predicate rebuilt whenever Location changes. Load fetches lists from the offers service.
 * Each list is merged into the cache by AddOrUpdate and then triggers SetUpdatedOn, which reads
 * the stored update time. ForceLoad deletes the user's cached offers and timestamp before
 * triggering Load. LocationId changes drive LoadLocation, whose result becomes Location, which
 * re-filters the shown offers.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Evvoto.Mobile.Core.Interfaces;
using DynamicData;
using Newtonsoft.Json;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Evvoto.Mobile.Core.Interfaces.Features;
using Evvoto.Mobile.Core.Models;
using Evvoto.Mobile.Core.Models.Api;
using Splat;

namespace Evvoto.Mobile.Core.ViewModel
{
    public class TabOffersViewModel : BaseTabViewModel
    {
        private readonly IOffersService _offersService;
        private readonly ILocationService _locationService;
        private readonly IAppConfig _appConfig;
        private readonly IFeatureOfferFilter _featureOfferFilter;
        private readonly IConnectivityService _connectivityService;
        private readonly ICacheService _cacheService;
        private readonly IUserService _userService;
        /// <summary>
        /// Holds each offer once per OfferId; Offers is only a filtered, main-thread view of it.
        /// </summary>
        private SourceCache<Offer, int> _rewards;
        private ReadOnlyObservableCollection<Offer> _offers;
        public ReadOnlyObservableCollection<Offer> Offers => _offers;

        private readonly bool _firstLoaded = false;
        private readonly ApiLocation _location = null;

        [ObservableAsProperty] public bool Loading { get; }
        [ObservableAsProperty] public ApiLocation Location { get; }

        public ReactiveCommand<Unit, List<Offer>> Load { get; }
        public ReactiveCommand<Unit, ApiLocation> LoadLocation { get; }
        public ReactiveCommand<List<Offer>, Unit> SetUpdatedOn { get; }
        public ReactiveCommand<Unit, Unit> ForceLoad { get; }

        [Reactive] public DateTime UpdatedOn { get; set; }

        [Reactive] public bool Connected { get; set; }

        /// <summary>
        /// Each service not passed in is resolved from the Splat locator, so callers can supply any
        /// subset.
        /// </summary>
        public TabOffersViewModel(IOffersService offersService = null, ILocationService locationService = null, IAppConfig appConfig = null,
            IFeatureOfferFilter featureOfferFilter = null, IConnectivityService connectivityService = null, ICacheService cacheService = null,
            IUserService userService = null)
        {
            _offersService = offersService ?? Locator.Current.GetService<IOffersService>();
            _locationService = locationService ?? Locator.Current.GetService<ILocationService>();
            _appConfig = appConfig ?? Locator.Current.GetService<IAppConfig>();
            _featureOfferFilter = featureOfferFilter ?? Locator.Current.GetService<IFeatureOfferFilter>();
            _connectivityService = connectivityService ?? Locator.Current.GetService<IConnectivityService>();
            _cacheService = cacheService ?? Locator.Current.GetService<ICacheService>();
            _userService = userService ?? Locator.Current.GetService<IUserService>();

            // The shown offers are the loaded ones that the filter keeps for the user's location.
            _rewards = new SourceCache<Offer, int>(x => x.OfferId);
            // Each new Location yields a new predicate, and every cached offer is re-checked
            // against it; binding happens on the main thread because Offers feeds the view.
            _rewards.Connect()
                .Filter(this.WhenAnyValue(x => x.Location).Select(x => _featureOfferFilter.OffersFilter((x, UserService.SiteId))))
                .ObserveOn(RxApp.MainThreadScheduler)
                .Bind(out _offers)
                .Subscribe()
                .DisposeWith(Disposables);

            // Load gives the cached offers first, then the fetched ones.
            Load = ReactiveCommand.CreateFromObservable(() => _offersService.GetAndFetch());
            LoadLocation = ReactiveCommand.CreateFromTask(GetLocation);
            SetUpdatedOn = ReactiveCommand.Create<List<Offer>, Unit>(ReloadCache);
            ForceLoad = ReactiveCommand.Create(ClearCache);

            // Every list that Load emits, cached and then fetched, is merged into the cache and
            // then causes the update time to be re-read.
            Load.Subscribe(AddOrUpdate);
            Load.InvokeCommand(SetUpdatedOn);
            // ClearCache runs synchronously first, so Load starts only after the user's cached
            // offers and timestamp are deleted.
            ForceLoad.InvokeCommand(Load);
            // Loading is true while Load is executing.
            Load.IsExecuting.ToPropertyEx(this, x => x.Loading);
            // Location holds the latest LoadLocation result; each change rebuilds the filter set
            // up above.
            LoadLocation.ToPropertyEx(this, x => x.Location);
            _connectivityService.HasInternet.Subscribe(OnConnectivityChanged).DisposeWith(Disposables);

            CommandExceptionHandler(Load);
            CommandExceptionHandler(LoadLocation);
            CommandExceptionHandler(SetUpdatedOn);
            CommandExceptionHandler(ForceLoad);

            // Runs once at construction with the current LocationId and again on every change of
            // it.
            this.WhenAnyValue(x => x.UserService.LocationId)
                .Select(x => Unit.Default)
                .InvokeCommand(LoadLocation);
        }

        /// <summary>
        /// Keeps the keyed cache in step with a fresh list. Null or empty clears it, a different
        /// count rebuilds it, and an equal count updates offers whose JSON differs and drops unlisted ones.
        /// </summary>
        private void AddOrUpdate(List<Offer> offers)
        {
            // Example for the equal-count branch: a cache with 1, 2 and 3 and a list with 1, 2 and
            // 4 keeps 1 and 2 if their JSON is unchanged, adds 4 and removes 3. Because the list
            // count is compared with the count of distinct keys, a list holding a repeated OfferId
            // differs in count and takes the rebuild branch.
            if (offers == null || !offers.Any())
            {
                _rewards.Clear();
            }
            else if (offers.Count != _rewards.Count)
            {
                _rewards.Clear();
                _rewards.AddOrUpdate(offers);
            }
            else
            {
                // Edit applies all the changes as one batch of notifications to the bound view.
                _rewards.Edit(innerCache =>
                {
                    foreach (var item in offers)
                    {
                        var cache = innerCache.Lookup(item.OfferId);

                        if (cache.HasValue)
                        {
                            var newOfferString = JsonConvert.SerializeObject(item);
                            var cachedOfferString = JsonConvert.SerializeObject(cache.Value);

                            // Offers whose JSON is identical are skipped, so unchanged offers
                            // cause no update notification.
                            if (newOfferString == cachedOfferString) continue;
                        }

                        innerCache.AddOrUpdate(item);
                    }

                    // The keys are copied with ToList before removal, so the cache is not changed
                    // while its key set is being enumerated.
                    innerCache.Remove(innerCache.Keys.Except(offers.Select(o => o.OfferId)).ToList());
                });
            }
        }

        private Unit ReloadCache(List<Offer> offers)
        {
            // Falls back to a default DateTime when no update time is stored for the current user.
            UpdatedOn = _cacheService.Get(CacheKeys.UserOffersUpdated(_userService.UserId), new DateTime());
            return Unit.Default;
        }

        private async Task<ApiLocation> GetLocation()
        {
            // Looks up the location for the UserService's current LocationId.
            return await _locationService.Get(UserService.LocationId);
        }

        private void ClearCache()
        {
            // Removes both the offers entry and its update timestamp, so the next Load cannot
            // reuse either.
            _cacheService.Delete(CacheKeys.UserOffers(_userService.UserId));
            _cacheService.Delete(CacheKeys.UserOffersUpdated(_userService.UserId));
        }

        private void OnConnectivityChanged(bool x)
        {
            // Mirrors each HasInternet value into Connected for binding.
            Connected = x;
        }
    }
}
