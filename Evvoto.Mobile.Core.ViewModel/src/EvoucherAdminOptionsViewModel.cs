/*
 * Backs the scanner's options menu with two commands. LoadTickets pushes the screen that fetches
 * filtered e-vouchers and then returns to the scanner. LogOut first calls UserService.LogOut and
 * then awaits Navigator.LogOut. Exceptions from both commands go to the shared
 * CommandExceptionHandler.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Evvoto.Mobile.Core.Interfaces;
using Evvoto.Mobile.Core.Interfaces.Features;
using Evvoto.Mobile.Core.ViewModel;
using Splat;


namespace Evvoto.Mobile.Core.ViewModel
{
    /// <summary>
    /// Options menu of the e-voucher scanner.
    /// </summary>
    public class EvoucherAdminOptionsViewModel : BaseUserViewModel
    {
        public ReactiveCommand<Unit, Unit> LogOut { get; }
        public ReactiveCommand<Unit, Unit> LoadTickets { get; }

        /// <summary>
        /// LoadTickets fetches the e-vouchers again before scanning; LogOut ends the session.
        /// </summary>
        public EvoucherAdminOptionsViewModel() : base()
        {
            LoadTickets = ReactiveCommand.CreateFromTask(Process);
            LogOut = ReactiveCommand.CreateFromTask(async () =>
            {
                // Called without awaiting and before navigation, so the service logout is started
                // before the screen changes.
                UserService.LogOut();
                await Navigator.LogOut();
            });

            this.CommandExceptionHandler(LogOut, LoadTickets);
        }

        private async Task Process()
        {
            // The pushed EvoucherEmailInitialLoadViewModel awaits GetFiltered on the admin service
            // and then navigates to the scanner.
            await Navigator.Push<EvoucherEmailInitialLoadViewModel>(false);
        }
    }
}
