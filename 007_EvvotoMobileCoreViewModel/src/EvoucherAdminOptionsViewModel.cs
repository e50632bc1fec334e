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
    /// Options menu; LogOut and LoadTickets are declared but never assigned here.
    /// </summary>
    public class EvoucherAdminOptionsViewModel : BaseUserViewModel
    {
        public ReactiveCommand<Unit, Unit> LogOut { get; }
        public ReactiveCommand<Unit, Unit> LoadTickets { get; }

        /// <summary>
        /// Pushes the email initial-load screen without animation.
        /// </summary>
        private async Task Process()
        {
            await Navigator.Push<EvoucherEmailInitialLoadViewModel>(false);
        }
    }
}
