/*
 * Backs a waiting screen: when Load runs, it pauses for three seconds and then navigates to the
 * e-voucher scanner, with failures routed to the command exception handler.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Splat;
using Evvoto.Mobile.Core.Interfaces;
using System.Threading.Tasks;

namespace Evvoto.Mobile.Core.ViewModel
{
    public class EvoucherIntermediateLoadViewModel : BaseViewModel, IViewModel
    {
        [Reactive]
        public bool Loading { get; set; }

        public ReactiveCommand<Unit, Unit> Load { get; }

        public EvoucherIntermediateLoadViewModel() : base()
        {
            Load = ReactiveCommand.CreateFromTask(async () => 
            {
                // A fixed 3000 ms pause; the command does no other work before navigating.
                await Task.Delay(3000);
                await Navigator.FromIntermediateEvoucherToEvoucherAdminScan(); 
            });

            this.CommandExceptionHandler(Load);
        }
    }
}
