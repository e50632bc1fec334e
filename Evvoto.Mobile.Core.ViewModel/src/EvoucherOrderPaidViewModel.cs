/*
 * Shows the formatted price of the e-voucher just paid for and lets the user close the page or go
 * to their tickets. Load reads the price from the service's pending purchase, and Close clears
 * that purchase before closing the page, so Load has to run before Close.
 */
using System;
using System.Reactive;
using Evvoto.Mobile.Core.Interfaces;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Splat;
using Xamarin.Essentials;

namespace Evvoto.Mobile.Core.ViewModel
{
    public class EvoucherOrderPaidViewModel : EvoucherBaseViewModel
    {
        private ICurrencyService _currencyService;
        
        [Reactive] public string Amount { get; set; }

        public ReactiveCommand<Unit, Unit> Load { get; }
        public ReactiveCommand<Unit, Unit> Close { get; }
        public ReactiveCommand<Unit, Unit> OpenMyTickets { get; }

        public EvoucherOrderPaidViewModel(ICurrencyService currencyService = null) : base()
        {
            _currencyService = currencyService ?? Locator.Current.GetService<ICurrencyService>();

            Load = ReactiveCommand.Create(LoadInfo);
            Close = ReactiveCommand.CreateFromTask(Close_Start);
            OpenMyTickets = ReactiveCommand.CreateFromTask(() => Navigator.OpenEvoucherMyTickets());

            CommandExceptionHandler(Load, Close, OpenMyTickets);
        }

        private void LoadInfo()
        {
            var amount = EvoucherService.EvoucherNew.configuration.price;

            // The price is cast to decimal before it is passed to the currency formatter.
            Amount = _currencyService.Format((decimal)amount);
        }

        private async System.Threading.Tasks.Task Close_Start()
        {
            // The purchase is cleared before navigating, so it is already gone even if closing the
            // page throws.
            EvoucherService.ClearPurchase();
            await Navigator.CloseEvoucherOrderPaid();
        }
    }
}
