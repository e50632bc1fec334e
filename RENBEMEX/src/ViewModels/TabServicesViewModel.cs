/*
 * Exposes three commands for a services tab: two open web pages and one opens the feedback screen.
 * On Android a page opens in the system's preferred browser; on any other platform a WebViewModel
 * carrying a title and the address is pushed through Navigator instead. All three commands are
 * then passed to CommandExceptionHandler together.
 */
using System;
using System.Reactive;
using Evvoto.Mobile.Core.ViewModel;
using ReactiveUI;
using Xamarin.Essentials;

namespace RENBEMEX.ViewModels
{
    public class TabServicesViewModel : BaseUserViewModel
    {
        public ReactiveCommand<Unit, Unit> Site { get; }
        public ReactiveCommand<Unit, Unit> Weekly { get; }
        public ReactiveCommand<Unit, Unit> Feedback { get; }


        public TabServicesViewModel() : base(null, null)
        {
            Site = ReactiveCommand.CreateFromTask(async () =>
            {
                var uri = "https://cafe-site.example/";

                // Only Android goes to the external browser; every other platform stays inside the
                // app.
                if (DeviceInfo.Platform.Equals(DevicePlatform.Android))
                {
                    await Browser.OpenAsync(new Uri(uri), BrowserLaunchMode.SystemPreferred);
                }
                else
                {
                    var viewModel = new WebViewModel
                    {
                        Title = "Site Information",
                        Url = uri
                    };
                    await Navigator.Push(viewModel, false);
                }
            });

            // Same flow as Site, differing only in address and title.
            Weekly = ReactiveCommand.CreateFromTask(async () =>
            {
                var uri = "https://cafe-site.example/index.php/menu/";

                if (DeviceInfo.Platform.Equals(DevicePlatform.Android))
                {
                    await Browser.OpenAsync(new Uri(uri), BrowserLaunchMode.SystemPreferred);
                }
                else
                {
                    var viewModel = new WebViewModel
                    {
                        Title = "Weekly Menu",
                        Url = uri
                    };
                    await Navigator.Push(viewModel, false);
                }
            });

            Feedback = ReactiveCommand.CreateFromTask(async () => { await Navigator.Push<SendFeedbackViewModel>(false); });

            // Called after all three commands are created, since the properties are null until
            // then.
            CommandExceptionHandler(Site, Weekly, Feedback);
        }
    }
}
