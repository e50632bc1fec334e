using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using I18NPortable;
using Evvoto.Mobile.Core.Interfaces;
using Evvoto.Mobile.Core.Models.Api;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using DynamicData;
using Newtonsoft.Json;
using Xamarin.Forms;
using System;
using System.Reactive.Threading.Tasks;
using Splat;

namespace Evvoto.Mobile.Core.ViewModel
{
    /// <summary>
    /// Tab Loyalty View Model
    /// </summary>
    public class TabLoyaltyViewModel : BaseTabViewModel
    {
        private readonly IUserBalanceService _userBalanceService;
        private readonly ILocationService _locationService;

        #region Properties
        /// <summary>
        /// Location selector.
        /// </summary>
        [Reactive]
        public LocationControlViewModel LocationSelector { get; set; }

        /// <summary>
        /// User balance.
        /// </summary>
        [Reactive]
        public UserBalanceViewModel UserBalance { get; set; }

        #endregion -> Properties

        #region Commands

        private ReactiveCommand<Unit, Unit> LoadBalance { get; }

        /// <summary>
        /// Load command.
        /// </summary>
        public ReactiveCommand<Unit, Unit> Load { get; }

        /// <summary>
        /// Go to user command.
        /// </summary>
        public ReactiveCommand<Unit, Unit> GoToUser { get; }

        /// <summary>
        /// Go to barcode command.
        /// </summary>
        public ReactiveCommand<Unit, Unit> GoToBarcode { get; }

        /// <summary>
        /// Go to location selector command.
        /// </summary>
        public ReactiveCommand<Unit, Unit> GoToLocationSelector { get; }

        /// <summary>
        /// Go to topup command.
        /// </summary>
        public ReactiveCommand<Unit, Unit> GoToTopUp { get; }

        public ReactiveCommand<Unit, Unit> LoadLocation { get; }
        #endregion -> Commands

        public TabLoyaltyViewModel(IUserBalanceService userBalanceService = null, ILocationService locationService = null)
        {
            _userBalanceService = userBalanceService ?? Locator.Current.GetService<IUserBalanceService>();
            _locationService = locationService ?? Locator.Current.GetService<ILocationService>();

            UserBalance = new UserBalanceViewModel();
            LocationSelector = new LocationControlViewModel();

            // The tab's load is its balances' load.
            LoadBalance = ReactiveCommand.CreateFromTask(LoadBalances);
            Load = LoadBalance;
            LoadLocation = ReactiveCommand.CreateFromTask(GetLocationData);
            GoToUser = ReactiveCommand.CreateFromTask(() => Navigator.Push<UserOptionsViewModel>(false));
            GoToBarcode = ReactiveCommand.CreateFromTask(() => Navigator.Push<LoyaltyUserBarcodeViewModel>(false));
            GoToLocationSelector = ReactiveCommand.CreateFromTask(() => Navigator.Push<LocationSelectorViewModel>(false));

            LoadBalance.Subscribe(eventBalancesLoaded);
            CommandExceptionHandler(Load, LoadLocation, GoToUser, GoToBarcode, GoToLocationSelector);

            // The balances load when the tab is made and again whenever the balance service asks
            // for an update (e.g. after the barcode was shown at the till).
            this.WhenAnyValue(x => x._userBalanceService.NeedUpdate)
                .Where(x => x)
                .Select(x => Unit.Default)
                .StartWith(Unit.Default)
                .InvokeCommand(Load);

            // The location shows once the user has chosen one, and again on each change.
            this.WhenAnyValue(x => x.UserService.LocationId)
                .Where(x => x > 0)
                .Select(x => Unit.Default)
                .InvokeCommand(LoadLocation);
        }

        /// <summary>
        /// Forces the balance service to refresh when a balance-updated event arrives.
        /// </summary>
        private void eventUserBalanceUpdated()
        {
            _userBalanceService.ForceUpdate(true);
        }

        /// <summary>
        /// Wraps the balance service's Init observable as a task so it can back a ReactiveCommand.
        /// </summary>
        private Task<Unit> LoadBalances()
        {
            return _userBalanceService.Init().ToTask();
        }

        /// <summary>
        /// Once balances have loaded, the forced-update flag is reset to false, undoing
        /// eventUserBalanceUpdated.
        /// </summary>
        private void eventBalancesLoaded(Unit x)
        {
            _userBalanceService.ForceUpdate(false);
        }

        /// <summary>
        /// LocationSelector must already be assigned, and the service must return a location for
        /// the stored LocationId; otherwise the assignment throws.
        /// </summary>
        private async Task GetLocationData()
        {
            ApiLocation location = await _locationService.Get(UserService.LocationId);
            LocationSelector.Selected = location.shortDescription;
        }
    }
}
