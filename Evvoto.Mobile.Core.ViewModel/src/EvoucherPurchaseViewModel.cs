/*
 * Lists the e-vouchers on sale and opens the order summary for the one the user picks. LoadExecute
 * builds Evouchers from EvoucherService.GetAll, upper-casing each description and formatting each
 * price with the currency service. Setting Selected to a non-null item invokes Show. Show selects
 * that card type in EvoucherService and opens the summary if the service then reports a selection.
 * It then clears Selected.
 */
using Evvoto.Mobile.Core.Interfaces;
using Evvoto.Mobile.Core.Models.Api;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Splat;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;

namespace Evvoto.Mobile.Core.ViewModel
{
    public class EvoucherPurchaseViewModel : EvoucherBaseViewModel
    {
        private readonly ICurrencyService _currencyService;

        public EvoucherPurchaseViewModel(ICurrencyService currencyService = null) : base()
        {
            // When no service is passed in, it is resolved from Splat's Locator.
            _currencyService = currencyService ?? Locator.Current.GetService<ICurrencyService>();

            Load = ReactiveCommand.Create(LoadExecute);
            Load.Subscribe();

            Show = ReactiveCommand.CreateFromTask(ShowExecute);
            // Loading is true only while Show runs, not while Load runs.
            Show.IsExecuting.ToPropertyEx(this, t => t.Loading);

            // The null filter keeps ShowExecute's own reset of Selected to null from invoking Show
            // again.
            this.WhenAnyValue(t => t.Selected)
                .Where(x => x != null)
                .Select(x => Unit.Default)
                .InvokeCommand(Show);

            CommandExceptionHandler(Load, Show);
        }

        [Reactive]
        public ObservableCollection<EvoucherViewModel> Evouchers { get; set; }

        [Reactive]
        public EvoucherViewModel Selected { get; set; }

        [ObservableAsProperty]
        public bool Loading { get; }

        public ReactiveCommand<Unit, Unit> Load { get; }

        public ReactiveCommand<Unit, Unit> Show { get; }

        public ReactiveCommand<Unit, Unit> Details { get; }

        private void LoadExecute()
        {
            var evouchers = EvoucherService.GetAll()
                .Select(x =>
                {
                    var price = _currencyService.Format(x.configuration.price);

                    return new EvoucherViewModel(x.cardTypeId, x.configuration.description.ToUpper(), price);
                })
                .ToList();

            // A new collection replaces the old one on every Load, and the [Reactive] setter
            // raises the change for bindings.
            Evouchers = new ObservableCollection<EvoucherViewModel>(evouchers);
        }

        private async Task ShowExecute()
        {
            EvoucherService.SelectById(Selected.CardTypeId);

            // Navigation depends on the service's Selected after SelectById, not on the tapped
            // item, so an id the service does not resolve opens nothing.
            if (EvoucherService.Selected != null)
            {
                await Navigator.OpenEvoucherSummary();
            }

            // Selected is cleared whether or not navigation happened, so tapping the same item
            // again changes the value and fires Show again.
            Selected = null;
        }
    }
}
