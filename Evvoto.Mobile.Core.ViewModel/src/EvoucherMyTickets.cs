/*
 * Shows the user's e-vouchers as tickets. Each ticket says how many unit-price uses its card
 * balance still covers, and the list is sorted with the most remaining first. Load, Update and
 * Refresh each copy the service's voucher list into a cache keyed by transaction reference, and
 * the cache feeds the bound Tickets collection through a filter, a transform and a sort. Load
 * fetches only when the service reports NeedUpdate, and each completed Load then runs Update on
 * the task pool. Setting Selected runs Select, which passes the matching voucher to the service
 * and opens its QR code, and any selection is cleared while loading or updating is in progress.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using DynamicData;
using DynamicData.Binding;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace Evvoto.Mobile.Core.ViewModel
{
    public class EvoucherMyTicketsViewModel : EvoucherBaseViewModel
    {
        private SourceCache<Models.Api.ApiEvoucherUserDetails, string> _cache;
        private ReadOnlyObservableCollection<EvoucherTicket> _tickets;
        public ReadOnlyObservableCollection<EvoucherTicket> Tickets => _tickets;
        
        [Reactive] public EvoucherTicket Selected { get; set; }

        [ObservableAsProperty] public bool Loading { get; }
        [ObservableAsProperty] public bool Updating { get; }

        [ObservableAsProperty] public bool IsBusy { get; }


        public ReactiveCommand<Unit, Unit> Load { get; }
        public ReactiveCommand<Unit, Unit> Update { get; }

        public ReactiveCommand<Unit, Unit> Refresh { get; }

        public ReactiveCommand<Unit, Unit> Select { get; }
        public EvoucherMyTicketsViewModel() : base(null)
        {
            // Keying by transactionRef means a voucher fetched again replaces its earlier ticket
            // instead of adding a second one; only AddOrUpdate is called, so a voucher the service
            // stops returning is never removed.
            _cache = new SourceCache<Models.Api.ApiEvoucherUserDetails, string>(x => x.evoucher.transactionRef);

            // Refresh always fetches, whereas Update and Load fetch only when the service reports
            // NeedUpdate.
            Refresh = ReactiveCommand.CreateFromTask(async () =>
            {
                await EvoucherService.UpdateMyEvouchers();

                // A null or empty list leaves the cache untouched, so the tickets already shown
                // stay on screen.
                if (EvoucherService.MyEvouchers != null && EvoucherService.MyEvouchers.Any())
                {
                    _cache.AddOrUpdate(EvoucherService.MyEvouchers);
                }
            });


            Update = ReactiveCommand.CreateFromTask(async () =>
            {
                if (!EvoucherService.NeedUpdate)
                {
                    return;
                }

                await EvoucherService.UpdateMyEvouchers();

                if (EvoucherService.MyEvouchers != null && EvoucherService.MyEvouchers.Any())
                {
                    _cache.AddOrUpdate(EvoucherService.MyEvouchers);
                }
            });


            // Refresh and Update both feed Updating, so the property is true while either command
            // is executing.
            Update.IsExecuting.CombineLatest(Refresh.IsExecuting, (updating, refreshing) => updating || refreshing)
                .ToPropertyEx(this, x => x.Updating);


            Load = ReactiveCommand.CreateFromTask(async () =>
            {
                if (EvoucherService.NeedUpdate)
                {
                    await EvoucherService.UpdateMyEvouchers();
                }

                if (EvoucherService.MyEvouchers != null && EvoucherService.MyEvouchers.Any())
                {
                    _cache.AddOrUpdate(EvoucherService.MyEvouchers);
                }
            });

            // Each completed Load triggers Update, which fetches again only if the service still
            // reports NeedUpdate.
            Load.ObserveOn(RxApp.TaskpoolScheduler).InvokeCommand(Update);

            Load.IsExecuting.ToPropertyEx(this, x => x.Loading);


            // Select is allowed only while neither Loading nor Updating is true.
            var updateAndLoadingObs = this.WhenAny(x => x.Loading, x => x.Updating,
                (loading, updating) => !updating.Value && !loading.Value);
            
            Select = ReactiveCommand.CreateFromTask(async () =>
            {
                // Selected.Id holds the transactionRef copied in the transform below; if no
                // voucher matches, data is null and null is what SelectMyEvoucher receives.
                var data = EvoucherService.MyEvouchers.FirstOrDefault(x => x.evoucher.transactionRef.Equals(Selected.Id));
                EvoucherService.SelectMyEvoucher(data);

                await Navigator.OpenEvoucherQrCode();

            }, updateAndLoadingObs);

            // Whenever Loading or Updating turns true, Selected is reset to null, so a selection
            // made while busy does not persist.
            this.WhenAnyValue(x => x.Selected, x => x.Loading, x => x.Updating)
                .Do(x =>
                {
                    if (x.Item2 || x.Item3)
                    {
                        Selected = null;
                    }
                }).Subscribe();
            
            this.WhenAnyValue(x => x.Loading, x => x.Updating)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Select(x => x.Item1 || x.Item2)
                .ToPropertyEx(this, x => x.IsBusy);
            
            // The view only has to set Selected, because any non-null value invokes Select, and
            // Select's can-execute condition blocks it while busy.
            this.WhenAnyValue(x => x.Selected)
                .Where(x => x != null)
                .Select(x => Unit.Default)
                .InvokeCommand(Select);

            // Filter runs before Transform, so vouchers with a zero card amount never become
            // tickets, and the sort orders by the integer count, not by the display string.
            _cache.Connect()
                .ObserveOn(RxApp.MainThreadScheduler)
                .Filter(Filter)
                .Transform(x =>  new EvoucherTicket()
                {
                    Id = x.evoucher.transactionRef,
                    OrderableRemaining = CalculateRemaining(x),
                    Remaining = CalculateRemaining(x).ToString()
                })
                .Sort(SortExpressionComparer<EvoucherTicket>.Descending(p => p.OrderableRemaining))
                .Bind(out _tickets)
                .DisposeMany()
                .Subscribe()
                .DisposeWith(Disposables);
            
            this.CommandExceptionHandler(Load, Select);
            this.CommandExceptionHandler(Update, Refresh);

        }

        /// <summary>
        /// Casting to int truncates toward zero, so amount 10.00 with unitPrice 2.50 gives 4, and
        /// 9.99 with 2.50 gives 3.996, shown as 3.
        /// </summary>
        private int CalculateRemaining(Models.Api.ApiEvoucherUserDetails evoucher)
        {
            var total = evoucher.cardDetails.amount;
            var price = evoucher.evoucher.unitPrice;

            return (int)(total / price);
        }

        private bool Filter(Models.Api.ApiEvoucherUserDetails details)
        {
            if (details.cardDetails.amount == decimal.Zero)
            {
                return false;
            }
            
            return true;
        }
    }

    /// <summary>
    /// Remaining is the display text and OrderableRemaining is the same count as a number, used for
    /// sorting.
    /// </summary>
    public class EvoucherTicket
    {
        public string Id { get; set; }
        public string Remaining { get; set; }
        public int OrderableRemaining { get; set; }
    }
}
