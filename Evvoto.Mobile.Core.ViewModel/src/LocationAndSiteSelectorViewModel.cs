/*
 * Drives a two-step choice of a location and then a site. Fetched locations and sites are held in
 * key-based caches and bound on the main thread to read-only collections, with sites filtered to
 * the selected location. Choosing a location switches Status to site selection and reloads sites.
 * Choosing a site while a location is set clears the basket, stores both ids through UserService
 * and marks the view ready to go back. Going back before a site is chosen returns to location
 * selection instead of leaving.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Evvoto.Mobile.Core.Interfaces;
using Evvoto.Mobile.Core.Models.Api;
using DynamicData;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Splat;
using Xamarin.Essentials;

namespace Evvoto.Mobile.Core.ViewModel
{
    public class LocationAndSiteSelectorViewModel : BaseUserViewModel
    {
        private readonly ILocationService _locationService;
        private readonly ISiteService _siteService;
        private readonly IBasketService _basketService;
        private SourceCache<ApiLocation, int> _locationsCache;
        private SourceCache<ApiSite, int> _sitesCache;

        private ReadOnlyObservableCollection<ApiLocation> _locations;
        public ReadOnlyObservableCollection<ApiLocation> Locations => _locations;

        private ReadOnlyObservableCollection<ApiSite> _sites;
        public ReadOnlyObservableCollection<ApiSite> Sites => _sites;

        private readonly bool _loadingLocations;
        private readonly bool _loadingSites;

        private ApiLocation _selectedLocation;
        private ApiSite _selectedSite;
        private SelectionStatus _status = SelectionStatus.SelectingLocation;
        private ObservableAsPropertyHelper<bool> _isLoadingLocations;
        private ObservableAsPropertyHelper<bool> _isLoadingSites;

        public ApiLocation SelectedLocation
        {
            get => _selectedLocation;
            set => this.RaiseAndSetIfChanged(ref _selectedLocation, value);
        }
        public ApiSite SelectedSite
        {
            get => _selectedSite;
            set => this.RaiseAndSetIfChanged(ref _selectedSite, value);
        }
        public SelectionStatus Status
        {
            get => _status;
            set => this.RaiseAndSetIfChanged(ref _status, value);
        }

        public bool LoadingLocations => _isLoadingLocations?.Value ?? false;
        public bool LoadingSites => _isLoadingSites?.Value ?? false;

        public ReactiveCommand<Unit, IEnumerable<ApiLocation>> LoadLocations { get; }
        public ReactiveCommand<Unit, IEnumerable<ApiSite>> LoadSite { get; }

        public ReactiveCommand<ApiLocation, Unit> SelectLocation { get; }
        public ReactiveCommand<ApiSite, Unit> SelectSite { get; }

        public LocationAndSiteSelectorViewModel(ILocationService locationService = null, ISiteService siteService = null, IBasketService basketService = null)
        {
            _locationService = locationService ?? Locator.Current.GetService<ILocationService>();
            _siteService = siteService ?? Locator.Current.GetService<ISiteService>();
            _basketService = basketService ?? Locator.Current.GetService<IBasketService>();

            _locationsCache = new SourceCache<ApiLocation, int>(x => x.locationId);
            _locationsCache.Connect()
                .ObserveOn(RxApp.MainThreadScheduler)
                .Bind(out _locations)
                .Subscribe()
                .DisposeWith(Disposables);

            // The sites shown are those of the chosen location.
            _sitesCache = new SourceCache<ApiSite, int>(x => x.siteId);
            // The filter observable emits a new predicate each time SelectedLocation changes, so
            // every cached site is checked again without a new fetch.
            _sitesCache.Connect()
                .Filter(this.WhenAnyValue(x => x.SelectedLocation).Select(FilterSite))
                .ObserveOn(RxApp.MainThreadScheduler)
                .Bind(out _sites)
                .Subscribe()
                .DisposeWith(Disposables);

            // Both loads return full lists; narrowing sites to one location happens only in the
            // cache filter.
            LoadLocations = ReactiveCommand.CreateFromTask(() => _locationService.GetAll());
            LoadSite = ReactiveCommand.CreateFromTask(() => _siteService.GetAll());
            SelectLocation = ReactiveCommand.Create<ApiLocation, Unit>(OnLocationSelected);
            SelectSite = ReactiveCommand.Create<ApiSite, Unit>(OnSiteSelected);

            LoadLocations.Subscribe(UpdateLocationsCache).DisposeWith(Disposables);
            LoadSite.Subscribe(UpdateSitesCache).DisposeWith(Disposables);
            _isLoadingLocations = LoadLocations.IsExecuting.ToProperty(this, x => x.LoadingLocations);
            _isLoadingSites = LoadSite.IsExecuting.ToProperty(this, x => x.LoadingSites);

            // A chosen location moves on to its sites; a chosen site completes the choice.
            SelectLocation.Subscribe(_ => OnSelectingLocationAndSite(SelectedLocation)).DisposeWith(Disposables);
            // Every location choice, including null, triggers a full site reload. InvokeCommand
            // skips the call while LoadSite cannot execute, such as while an earlier load is still
            // running.
            SelectLocation.InvokeCommand(LoadSite).DisposeWith(Disposables);
            // The pair is read from the properties rather than from the command value. A null
            // site, or a site chosen before any location, is never saved.
            SelectSite.Select(_ => (SelectedLocation, SelectedSite))
                .Where(x => x.Item1 != null && x.Item2 != null)
                .Subscribe(SaveLocationChange)
                .DisposeWith(Disposables);

            CommandExceptionHandler(LoadLocations);
            CommandExceptionHandler(LoadSite);
            CommandExceptionHandler(SelectLocation);
            CommandExceptionHandler(SelectSite);
        }

        protected override Task BackExecute()
        {
            // Only the site step with nothing picked is undone locally. Once a site is chosen, or
            // while still on the location step, Back leaves the screen through the navigator.
            if (Status == SelectionStatus.SelectingSite && SelectedSite == null)
            {
                SelectedLocation = null;
                Status = SelectionStatus.SelectingLocation;
                // Task.FromResult(0) serves as an already completed Task.
                return Task.FromResult(0);
            }
            
            return Navigator.Back();
        }


        /// <summary>
        /// A null location yields a predicate that rejects every site, so the sites list stays
        /// empty until a location is chosen. Derived types may override the matching rule.
        /// </summary>
        protected virtual Func<ApiSite, bool> FilterSite(ApiLocation location)
        {
            if (location == null)
            {
                return site => false;
            }

            return site => site.locationId == location.locationId;
        }

        private void UpdateLocationsCache(IEnumerable<ApiLocation> locations)
        {
            // Clearing first drops keys missing from the new result, which AddOrUpdate alone would
            // keep.
            _locationsCache.Clear();
            
            _locationsCache.AddOrUpdate(locations);
        }

        private void UpdateSitesCache(IEnumerable<ApiSite> sites)
        {
            _sitesCache.Clear();

            _sitesCache.AddOrUpdate(sites);
        }

        private Unit OnLocationSelected(ApiLocation location)
        {
            SelectedLocation = location;
            
            return Unit.Default;
        }

        private Unit OnSiteSelected(ApiSite site)
        {
            SelectedSite = site;
            
            return Unit.Default;
        }

        private void OnSelectingLocationAndSite(ApiLocation location)
        {
            // A null location returns the view to the location step and sets ReadyToGoBack true.
            // Any other location moves on to the site step and sets it false until
            // SaveLocationChange sets it true again.
            Status = location == null ? SelectionStatus.SelectingLocation : SelectionStatus.SelectingSite;
            ReadyToGoBack = location == null;
        }

        private void SaveLocationChange((ApiLocation, ApiSite) x)
        {
            // This runs only with both values non-null, as filtered in the constructor, so the id
            // reads below cannot hit a null. The basket is cleared before the new ids are stored.
            _basketService.Clear();
            UserService.SetLocationId(x.Item1.locationId);
            UserService.SetSiteId(x.Item2.siteId);
            ReadyToGoBack = true;

        }
    }

}
