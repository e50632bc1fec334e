/*
 * Hub screen for e-vouchers: Load asks EvoucherService to fetch, and the other three commands each
 * await a Navigator call that opens the my-tickets, purchase or trips screen. None of the commands
 * takes input or returns a value, so a view only binds and executes them.
 */
using ReactiveUI;
using System.Reactive;
using System.Threading.Tasks;

namespace Evvoto.Mobile.Core.ViewModel
{
    public class EvoucherPurchaseAndReedemViewModel : EvoucherBaseViewModel
    {
        /// <summary>
        /// Load fetches the e-vouchers on sale (and the user's own from the cache) for the screens opened
        /// from here.
        /// </summary>
        public EvoucherPurchaseAndReedemViewModel() : base()
        {
            Load = ReactiveCommand.CreateFromTask(() => EvoucherService.Load());
            MyTickets = ReactiveCommand.CreateFromTask(ShowMyTicketsExecute);
            Purchase = ReactiveCommand.CreateFromTask(ShowPurchaseExecute);
            Trips = ReactiveCommand.CreateFromTask(ShowTripsExecute);

            // All four commands go to the base class's CommandExceptionHandler; a command added
            // later must be listed here too, or it is not passed to that handler.
            CommandExceptionHandler(Load, MyTickets, Purchase, Trips);
        }

        public ReactiveCommand<Unit, Unit> Load { get; }

        public ReactiveCommand<Unit, Unit> MyTickets { get; }

        public ReactiveCommand<Unit, Unit> Purchase { get; }

        public ReactiveCommand<Unit, Unit> Trips { get; }

        private async Task ShowMyTicketsExecute() => await Navigator.OpenEvoucherMyTickets();

        private async Task ShowPurchaseExecute() => await Navigator.OpenEvoucherPurchase();

        private async Task ShowTripsExecute() => await Navigator.OpenEvoucherViewTrips();
    }
}
