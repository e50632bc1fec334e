/*
 * Backs the start screen with two commands: one pushes the onboarding carousel, and the other asks
 * the location service for permission, but only when the app config enables geolocation. Each
 * service comes from the constructor argument or, when that is null, from Splat's locator.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;
using Evvoto.Mobile.Core.Interfaces;
using ReactiveUI;
using Splat;

namespace Evvoto.Mobile.Core.ViewModel
{
    /// <summary>
    /// Start View Model
    /// </summary>
    public class StartViewModel : BaseViewModel, Interfaces.IViewModel
    {
        private IUserLocationService _userLocationService;
        private IAppConfig _appConfig;

        /// <summary>
        /// Gets Show Carousel Command.
        /// </summary>
        /// <value>
        /// Show Carousele command.
        /// </value>
        public ReactiveCommand<Unit, Unit> ShowCarouselCommand { get; private set; }
        public ReactiveCommand<Unit, Unit> RequestGpsLocationPermission { get; private set; }

        public StartViewModel(IUserLocationService userLocationService = null, IAppConfig appConfig = null)
        {
            _userLocationService = userLocationService ?? Locator.Current.GetService<IUserLocationService>();
            // GetPermissions reads this on every run, so it must resolve; if it is null, the
            // command fails and the error goes to its exception handler.
            _appConfig = appConfig ?? Locator.Current.GetService<IAppConfig>();

            ShowCarouselCommand = ReactiveCommand.CreateFromTask(() => Navigator.Push<StartOnBoardingViewModel>(false));
            RequestGpsLocationPermission = ReactiveCommand.CreateFromTask(GetPermissions);

            // Both commands are registered in one call, so errors from navigation and from the
            // permission prompt reach the same handler.
            CommandExceptionHandler(ShowCarouselCommand, RequestGpsLocationPermission);
        }

        /// <summary>
        /// The location permission prompt is skipped entirely when geolocation is disabled in the
        /// app config.
        /// </summary>
        private async Task GetPermissions()
        {
            if (!_appConfig.EnableGeoLocation)
            {
                return;
            }
            await _userLocationService.GetPermissions();
        }
    }
}
