/*
 * Two view models built on a base user view model. LocationSelectorViewModel fetches every
 * location through LoadLocations, which feeds the result into LoadPins to refill a source list
 * mirrored into Locations on the main thread. Selection updates the user's stored location, and
 * clears the site and basket, only when the chosen location differs from the current one, then
 * marks the view ready to go back. LocationTabLoyaltyDetailViewModel reloads the current
 * location's short description into Name each time the user's location id becomes positive.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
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

namespace Evvoto.Mobile.Core.ViewModel
{
    public class LocationSelectorViewModel
        : BaseUserViewModel
    {
        private readonly ILocationService _locationService;

        private readonly IBasketService _basketService;

        public SourceList<ApiLocation> _locationsData;

        private ReadOnlyObservableCollection<ApiLocation> _locations;

        public ReadOnlyObservableCollection<ApiLocation> Locations => this._locations;

        public ReactiveCommand<Unit, IEnumerable<ApiLocation>> LoadLocations { get; }

        public ReactiveCommand<IEnumerable<ApiLocation>, Unit> LoadPins { get; }

        public ReactiveCommand<ApiLocation, Unit> Selection { get; }

        [ObservableAsProperty]
        public bool Loading { get; }

        [ObservableAsProperty]
        public bool Selecting { get; }

        [Reactive]
        public ApiLocation SelectedLocation { get; set; }

        public LocationSelectorViewModel(ILocationService locationService = null, IBasketService basketService = null)
        {
            _locationService = locationService ?? Locator.Current.GetService<ILocationService>();
            _basketService = basketService ?? Locator.Current.GetService<IBasketService>();

            _locationsData = new SourceList<ApiLocation>();
            // Every change to _locationsData is moved onto the main thread before it updates the
            // bound Locations collection, and the subscription is disposed with the view model's
            // Disposables.
            _locationsData.Connect()
                .ObserveOn(RxApp.MainThreadScheduler)
                .Bind(out _locations)
                .Subscribe()
                .DisposeWith(Disposables);

            LoadLocations = ReactiveCommand.CreateFromTask(() => _locationService.GetAll());
            LoadPins = ReactiveCommand.Create<IEnumerable<ApiLocation>>(Locations_PinsRetrieved);
            Selection = ReactiveCommand.CreateFromTask<ApiLocation, Unit>(Selection_Selected);

            // Each result of LoadLocations is passed on to LoadPins, so executing LoadLocations
            // alone is enough to fill Locations.
            LoadLocations.InvokeCommand(LoadPins);
            LoadLocations.IsExecuting.ToPropertyEx(this, x => x.Loading);
            Selection.IsExecuting.ToPropertyEx(this, x => x.Selecting);

            CommandExceptionHandler(LoadLocations);
            CommandExceptionHandler(LoadPins);
            CommandExceptionHandler(Selection);
        }

        private Task<Unit> Selection_Selected(ApiLocation location)
        {
            // Re-selecting the current location changes no stored state and only sets
            // ReadyToGoBack. A different location resets the stored site id to -1 and empties the
            // basket, so neither carries over to the new location.
            if (location.locationId != UserService.LocationId)
            {
                UserService.SetLocationId(location.locationId);
                UserService.SetSiteId(-1);

                this._basketService.Clear();
            }
            this.ReadyToGoBack = true;
            return Task.FromResult(Unit.Default);
        }

        private void Locations_PinsRetrieved(IEnumerable<ApiLocation> x)
        {
            // Clearing before AddRange replaces the whole list, so repeated loads never leave
            // duplicate entries.
            _locationsData.Clear();
            _locationsData.AddRange(x);
        }
    }

    public class LocationTabLoyaltyDetailViewModel
        : BaseUserViewModel
    {
        private readonly ILocationService _locationService;

        public ReactiveCommand<Unit, Unit> Load { get; }

        [ObservableAsProperty]
        public bool Loading { get; }

        [Reactive]
        public string Name { get; set; }

        public LocationTabLoyaltyDetailViewModel(ILocationService locationService = null)
        {
            _locationService = locationService ?? Locator.Current.GetService<ILocationService>();

            Load = ReactiveCommand.CreateFromTask(async _ =>
            {
                // Fetches all locations again and keeps the first one whose locationId equals the
                // user's current location id.
                var data = (await _locationService.GetAll()).FirstOrDefault(x => x.locationId == UserService.LocationId);

                Name = data.shortDescription;

                return;
            });

            Load.IsExecuting.ToPropertyEx(this, x => x.Loading);

            // Load runs each time the user's location id changes to a value above zero; zero or
            // negative ids are filtered out and trigger nothing.
            this.WhenAnyValue(x => x.UserService.LocationId)
                .Where(x => x > 0)
                .Select(x => Unit.Default)
                .InvokeCommand(Load)
                .DisposeWith(Disposables);

            this.CommandExceptionHandler(Load);
        }
    }
}
