/*
 * Fetches filtered e-vouchers from the admin service and then moves on to the scanner screen, with
 * IsLoading following Load's busy state. The navigation happens only after GetFiltered completes
 * without throwing; if it throws, the navigation is skipped and the exception goes to the command
 * exception handler.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Splat;
using Evvoto.Mobile.Core.Interfaces;

namespace Evvoto.Mobile.Core.ViewModel
{
    public class EvoucherEmailInitialLoadViewModel : BaseViewModel, IViewModel
    {
        private readonly IEvoucherAdminService _evoucherAdminService;
        private readonly bool _loading;

        public ReactiveCommand<Unit, Unit> Load { get; }

        [ObservableAsProperty]
        public bool IsLoading { get; }

        public EvoucherEmailInitialLoadViewModel(IEvoucherAdminService evoucherAdminService = null) : base()
        {
            _evoucherAdminService = evoucherAdminService ?? Locator.Current.GetService<IEvoucherAdminService>();

            Load = ReactiveCommand.CreateFromTask(async () => 
            { 
                await _evoucherAdminService.GetFiltered();
                await Navigator.FromIntermediateEvoucherToEvoucherAdminScan();
            });

            Load.IsExecuting.ToPropertyEx(this, x => x.IsLoading);

            this.CommandExceptionHandler(Load);
        }
    }
}
