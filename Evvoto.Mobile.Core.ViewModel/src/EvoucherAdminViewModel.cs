/*
 * Drives the e-voucher scanning screen. Setting Data to a non-blank scanned code triggers
 * Validate, which waits 150 ms on the task pool and asks the service whether the code is valid.
 * The result then becomes Validation, Data is cleared, and the scan result screen is pushed. Load
 * runs the VAT types feature and then Update, which retries pending validations on the cloud and
 * refreshes PendingNumber. Updating and Validating mirror the busy state of those two commands for
 * the view.
 */
using Splat;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;

using Evvoto.Mobile.Core.Interfaces;
using System.Reactive.Threading.Tasks;
using Evvoto.Mobile.Core.Interfaces.Features;

namespace Evvoto.Mobile.Core.ViewModel
{
    public class EvoucherAdminViewModel : BaseUserViewModel
    {
        private readonly IEvoucherAdminService _evoucherAdminService;
        private IFeatureSiteGetVatTypes _testService;

        private readonly bool _updating;
        private readonly bool _validating;
        private readonly EvoucherValidation _validation;

        [Reactive]
        public string Data { get; set; }

        [Reactive]
        public bool HasPending { get; set; }

        [Reactive]
        public int PendingNumber { get; set; }

        [ObservableAsProperty]
        public bool Updating { get; }
        
        [ObservableAsProperty]
        public bool Validating { get; }

        [ObservableAsProperty]
        public EvoucherValidation Validation { get; }

        public ReactiveCommand<Unit, Unit> Load { get; }
        public ReactiveCommand<Unit, Unit> Update { get; }
        public ReactiveCommand<Unit, EvoucherValidation> Validate { get; }
        public ReactiveCommand<Unit, bool> RemovePending { get; }
        public ReactiveCommand<Unit, Unit> Options { get; }
        public ReactiveCommand<Unit, Unit> CheckResult { get; }
        public ReactiveCommand<Unit, Unit> CheckCache { get; }
        public ReactiveCommand<Unit, Unit> GoTo { get; }

        public EvoucherAdminViewModel(
            IEvoucherAdminService evoucherAdminService = null,
            IFeatureSiteGetVatTypes testService = null) : base()
        {
            _evoucherAdminService = evoucherAdminService ?? Locator.Current.GetService<IEvoucherAdminService>();
            _testService = testService ?? Locator.Current.GetService<IFeatureSiteGetVatTypes>();

            // The same push that CheckResult performs.
            GoTo = ReactiveCommand.CreateFromTask(async () => await Navigator.Push<EvoucherAdminScanResultViewModel>(false));

            Update = ReactiveCommand.CreateFromTask(async () =>
            {
                // The count is read first so it is shown even when there is nothing to retry, and
                // read again after the retry so it reflects what is still pending.
                PendingNumber = _evoucherAdminService.GetPendingCount();
                if (_evoucherAdminService.HasPending())
                {
                    await _evoucherAdminService.RetryValidateOnCloud();

                    PendingNumber = _evoucherAdminService.GetPendingCount();
                }
            });

            Update.IsExecuting
                .ObserveOn(RxApp.MainThreadScheduler)
                .ToPropertyEx(this, x => x.Updating);

            Load = ReactiveCommand.CreateFromTask(async () =>
            {
                await _testService.Execute();
            });
            // Each successful Load invokes Update, so pending validations are retried after every
            // load; InvokeCommand skips the call while Update is still executing, because
            // CanExecute is false then.
            Load.InvokeCommand(Update);


            CheckResult = ReactiveCommand.CreateFromTask(async () =>
            {
                await Navigator.Push<EvoucherAdminScanResultViewModel>(false);
            });

            Validate = ReactiveCommand.CreateFromTask(async () =>
            {
                // The pause and the IsValid call run on the task pool scheduler passed below, not
                // on the main thread.
                await Task.Delay(150);
                return _evoucherAdminService.IsValid(Data);
            }, null, RxApp.TaskpoolScheduler);

            Validate.IsExecuting
                .ObserveOn(RxApp.MainThreadScheduler)
                .ToPropertyEx(this, x => x.Validating);

            // Validation and the clearing of Data both observe the same result on the main thread.
            Validate.ObserveOn(RxApp.MainThreadScheduler)
                .ToPropertyEx(this, x => x.Validation);

            Validate.ObserveOn(RxApp.MainThreadScheduler)
                .Do(x =>
                {
                    // Clearing Data emits an empty string, which the blank check below drops, so
                    // clearing does not start another validation; scanning the same code again
                    // then counts as a new value.
                    Data = string.Empty;
                })
                .Subscribe();
                
            // Example: a scan sets Data to a code, it passes the blank check and invokes Validate;
            // further non-blank values are ignored while Validate runs, because its CanExecute is
            // false.
            this.WhenAnyValue(x => x.Data)
                .Where(x => !string.IsNullOrWhiteSpace(x))
                .ObserveOn(RxApp.MainThreadScheduler)
                .Select(x => Unit.Default)
                .InvokeCommand(Validate);

            // Every result, valid or not, opens the scan result screen, which reads LastValidation
            // from the service.
            Validate.Select(x => Unit.Default)
                .ObserveOn(RxApp.MainThreadScheduler)
                .InvokeCommand(CheckResult);

            CheckCache = ReactiveCommand.CreateFromTask(async () => await Navigator.OpenDatabaseCache());

            // Sends the redemptions still pending to the backend, as Update does.
            RemovePending = ReactiveCommand.CreateFromTask(() => _evoucherAdminService.RetryValidateOnCloud());

            Options = ReactiveCommand.CreateFromTask(async () => await Navigator.Push<EvoucherAdminOptionsViewModel>(false));

            this.CommandExceptionHandler(Load, Update, CheckResult, Options);
            this.CommandExceptionHandler(Validate);
        }
    }
}
