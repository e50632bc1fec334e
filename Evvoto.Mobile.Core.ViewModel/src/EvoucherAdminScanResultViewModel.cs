/*
 * Shows the outcome of the most recent e-voucher scan. Invoking Load reads LastValidation from the
 * admin service into ValidationResult. Each change of ValidationResult is moved to the main thread
 * and mapped to a message in ValidationResultText, and that mapping also plays a success or
 * failure sound. Load has to be executed before the service's result appears.
 */
using Plugin.SimpleAudioPlayer;
using Evvoto.Mobile.Core.Interfaces;
using Evvoto.Mobile.Core.ViewModel;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Splat;
using System.IO;
using System.Reactive;
using System.Reactive.Linq;
using Xamarin.Forms;

namespace Evvoto.Mobile.Core.ViewModel
{
    public class EvoucherAdminScanResultViewModel : BaseUserViewModel
    {
        private readonly IEvoucherAdminService _evoucherAdminService;
        private readonly EvoucherValidation _validation = EvoucherValidation.Unreached;
        
        private readonly string _code;

        [ObservableAsProperty]
        public EvoucherValidation ValidationResult { get; }

        [ObservableAsProperty]
        public string ValidationResultText { get; }

        public ReactiveCommand<Unit, EvoucherValidation> Load { get; }

        public EvoucherAdminScanResultViewModel(IEvoucherAdminService evoucherAdminService = null) : base()
        {
            // An injected service takes precedence; otherwise the one registered with Splat's
            // locator is used.
            _evoucherAdminService = evoucherAdminService ?? Locator.Current.GetService<IEvoucherAdminService>();

            // Reads the service's stored LastValidation instead of validating the code again.
            Load = ReactiveCommand.Create(() => _evoucherAdminService.LastValidation);
                
            Load.ToPropertyEx(this, x => x.ValidationResult);

            // ObserveOn runs before Select, so both the sound and the text update happen on the
            // main thread.
            this.WhenAnyValue(x => x.ValidationResult)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Select(GetValidationResult)
                .ToPropertyEx(this, x => x.ValidationResultText);

            this.CommandExceptionHandler(Load);
        }

        /// <summary>
        /// Every listed failure plays Failure.wav, Unreached plays nothing, and any other value,
        /// including ones not listed here, counts as success and plays Success.wav. Example:
        /// NotEnoughCredit gives the no-credit text and the failure sound.
        /// </summary>
        string GetValidationResult(EvoucherValidation validation)
        {
            switch (validation)
            {
                case EvoucherValidation.InvalidCode:
                    this.AlertUserFailure();
                    return "Invalid code";
                    
                case EvoucherValidation.RequestRefresh:
                    this.AlertUserFailure();
                    return "User needs to refresh the code!";
                    
                case EvoucherValidation.NotEnoughCredit:
                    this.AlertUserFailure();
                    return "There is no credit available!";
                    
                case EvoucherValidation.ClientError:
                    this.AlertUserFailure();
                    return "Please, rescan the code!";
                    
                case EvoucherValidation.AlreadySent:
                    this.AlertUserFailure();
                    return "Code has been successfully scanned already";
                
                // The only case with no sound, so the waiting state stays silent.
                case EvoucherValidation.Unreached:
                    return "Scanning...";

                default:
                    this.AlertUserSuccess();
                    return "Validated";
            }

        }

        private void AlertUserSuccess()
        {
            // Loads the clip into the shared player instance and plays it right away.
            CrossSimpleAudioPlayer.Current.Load("Success.wav");
            CrossSimpleAudioPlayer.Current.Play();
        }

        private void AlertUserFailure()
        {
            CrossSimpleAudioPlayer.Current.Load("Failure.wav");
            CrossSimpleAudioPlayer.Current.Play();
        }
    }
}
