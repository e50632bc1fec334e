/*
 * Checks camera permission and, once it is granted, opens the e-voucher email initial-load screen.
 * Load checks the current status and, if it is not granted, asks once. If the request is refused,
 * it shows an alert, waits a fixed 2.5 seconds, then either pushes the same screen or logs the
 * user out depending on the alert's result. NavigateToScanner pushes that screen with no
 * permission check at all.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Evvoto.Mobile.Core.Interactions;
using ReactiveUI;
using Xamarin.Essentials;

namespace Evvoto.Mobile.Core.ViewModel
{
    public class EvoucherPermissionsViewModel : BaseUserViewModel
    {
        public ReactiveCommand<Unit, Unit> Load { get; }
        public ReactiveCommand<Unit, Unit> NavigateToScanner { get; }
        public EvoucherPermissionsViewModel():base(null, null)
        {
            NavigateToScanner = ReactiveCommand.CreateFromTask(async () =>
            {
                await Navigator.Push<EvoucherEmailInitialLoadViewModel>();

            });

            Load = ReactiveCommand.CreateFromTask(async () =>
            {
                var status = await Permissions.CheckStatusAsync<Permissions.Camera>();
                
                if (status == PermissionStatus.Granted)
                {
                    await Navigator.Push<EvoucherEmailInitialLoadViewModel>();
                }
                else
                {
                    // The system request is made only when the check is not Granted, so the user
                    // is asked at most once per Load run.
                    status = await Permissions.RequestAsync<Permissions.Camera>();
                    if (status == PermissionStatus.Granted)
                    {
                        await Navigator.Push<EvoucherEmailInitialLoadViewModel>();
                    }
                    else
                    {
                        var cfg = new InteractionConfiguration()
                        {
                            InteractionType = InteractionType.Alert,
                            Message = "The app need access to the camera for validate codes",
                            Cancel = "Ok"
                        };
                        // open is the boolean the interaction handler returns for this alert: true
                        // goes on to the screen without camera access, and false logs the user
                        // out.
                        var open = await UserInteraction.Handle(cfg);

                        // The 2.5 second pause applies to both outcomes, delaying either
                        // navigation.
                        await Task.Delay(2500);
                        
                        if (open)
                        {
                            await Navigator.Push<EvoucherEmailInitialLoadViewModel>();       
                        }
                        else
                        {
                            await Navigator.LogOut();
                        }
                    }
                }
            });

            // Exceptions from both commands go to the shared command exception handler instead of
            // ending the command pipelines.
            CommandExceptionHandler(Load, NavigateToScanner);
        }
    }
}
