/*
 * Lists the user's e-voucher purchases as trip rows showing message, transaction reference,
 * creation date and formatted amount. Results from Load and ReLoad are merged into one subscriber
 * that adds them to a cache keyed by voucher id. The cache is projected into Trips, and ShowLoader
 * is true while either command is running. The currency formatter comes from the constructor or,
 * if none is passed, from the Splat locator.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Evvoto.Mobile.Core.Interfaces;
using Evvoto.Mobile.Core.Models.Api;
using DynamicData;
using DynamicData.Binding;
using Newtonsoft.Json;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Splat;

namespace Evvoto.Mobile.Core.ViewModel
{
    public class EvoucherMyTripsViewModel : EvoucherBaseViewModel
    {
        private readonly ICurrencyService _currencyService;
        private SourceCache<ApiEvoucherUserDetails, int> _cache;
        private ReadOnlyObservableCollection<EvoucherTripViewModel> _trips;
        public ReadOnlyObservableCollection<EvoucherTripViewModel> Trips => _trips;
        
        [Reactive] public string UserInfo { get; set; }
        

        [ObservableAsProperty] public bool Loading { get; }
        [ObservableAsProperty] public bool Reloading { get; }
        [ObservableAsProperty] public bool ShowLoader { get; }

        public ReactiveCommand<Unit, List<ApiEvoucherUserDetails>> Load { get; }
        public ReactiveCommand<Unit, List<ApiEvoucherUserDetails>> ReLoad { get; }

        /// <summary>
        /// Load shows the user's e-vouchers the service holds; ReLoad fetches them first. Either
        /// result is added to the trips shown, and an empty one says there are none.
        /// </summary>
        public EvoucherMyTripsViewModel(ICurrencyService currencyService = null) : base()
        {
            _currencyService = currencyService ?? Locator.Current.GetService<ICurrencyService>();
            // Rows are keyed by voucherId, so fetching again replaces rows with the same id
            // instead of duplicating them; nothing is ever removed.
            _cache = new SourceCache<ApiEvoucherUserDetails, int>(x => x.evoucher.voucherId);

            Load = ReactiveCommand.Create(GetRemainingTrips);
            ReLoad = ReactiveCommand.CreateFromTask(ReloadingTrips);

            Load.Merge(ReLoad)
                .Subscribe(trips =>
                {
                    if (trips != null)
                    {
                        _cache.AddOrUpdate(trips);
                    }

                    // UserInfo gets the no-trips text only when the result is null or empty, and
                    // it is never cleared, so the message stays even after a later load returns
                    // trips.
                    OnLoadSuccess(trips != null && trips.Count > 0);
                })
                .DisposeWith(Disposables);

            Load.IsExecuting.ToPropertyEx(this, x => x.Loading);
            ReLoad.IsExecuting.ToPropertyEx(this, x => x.Reloading);
            this.WhenAnyValue(x => x.Loading, x => x.Reloading, (loading, reloading) => loading || reloading)
                .ToPropertyEx(this, x => x.ShowLoader);

            // Transform sits before ObserveOn, so ToUI and currency formatting run on the thread
            // that changed the cache, and only the binding is moved to the main thread.
            _cache.Connect()
                .Transform(ToUI)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Bind(out _trips)
                .Subscribe()
                .DisposeWith(Disposables);

            CommandExceptionHandler(Load, ReLoad);
        }

        private EvoucherTripViewModel ToUI(ApiEvoucherUserDetails api)
        {
            // The date is day.month.two-digit-year, formatted with the invariant culture so the
            // layout does not depend on device settings.
            return new EvoucherTripViewModel()
            {
                Description = api.evoucher.message,
                Order = api.evoucher.transactionRef,
                Date = api.evoucher.createdAt.ToString("dd.MM.yy", CultureInfo.InvariantCulture),
                Amount = _currencyService.Format(api.evoucher.amount),
            };
        }

        /// <summary>
        /// Load does not fetch; it returns whatever list the service already holds, which may be
        /// null.
        /// </summary>
        private List<ApiEvoucherUserDetails> GetRemainingTrips()
        {
            return EvoucherService.MyEvouchers;
        }
        
        private async Task<List<ApiEvoucherUserDetails>> ReloadingTrips()
        {
            await EvoucherService.UpdateMyEvouchers();

            return EvoucherService.MyEvouchers;
        }

        private void OnLoadSuccess(bool x)
        {
            if (!x)
            {
                UserInfo = Strings["Evoucher.MyTrips.NoTrips"];
            }
        }
    }

    public class EvoucherTripViewModel
    {
        public string Description { get; set; }
        public string Order { get; set; }
        public string Date { get; set; }
        public string Amount { get; set; }
    }
}
