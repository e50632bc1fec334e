/*
 * Starts the Xamarin.Forms app by enabling experimental controls, creating the bootstrapper and
 * blocking until navigation is initialized with HomeView before taking the bootstrapper's main
 * page. On start and on resume it watches connectivity and deletes cache entries tagged "Session"
 * whenever internet is reported available; resume vacuums the cache first.
 */
using System;
using System.Reactive.Linq;
using Evvoto.Mobile.Core.Interfaces;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Splat;

[assembly: XamlCompilation(XamlCompilationOptions.Compile)]

namespace RENBEMEX
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class App : Application
    {
        private readonly IConnectivityService _connectivityService;

        public App()
        {
            InitializeComponent();
            VersionTracking.Track();

            // These flags are set before any page is built, so pages that use these controls find
            // them enabled.
            Device.SetFlags(new[]
            {
                "CarouselView_Experimental",
                "SwipeView_Experimental",
                "IndicatorView_Experimental",
                "Expander_Experimental"
            });

            var bootstrapper = new AppBootstrapper();

            //Set MainPage as blank while initializing bootstrapper
            MainPage = new Page();

            // Wait blocks the constructor until initialization completes, so MainPage is replaced
            // only afterward.
            Splat.Locator.Current.GetService<INavigationService>()
                .Init(this, typeof(HomeView))
                .Wait();

            MainPage = bootstrapper.GetMainPage();

            _connectivityService = Locator.Current.GetService<IConnectivityService>();
        }

        protected override void OnStart()
        {
            // Where passes only true values, so deletion runs each time internet is reported
            // available; the returned subscription is discarded and never disposed here.
            _connectivityService.HasInternet.Where(x => x).Do(x =>
                {
                    Locator.Current.GetService<ICacheService>().DeleteByTag("Session");
                }).Subscribe();
        }

        protected override void OnSleep()
        {
        }

        protected override void OnResume()
        {
            Locator.Current.GetService<ICacheService>().Vacuum();

            _connectivityService.HasInternet.Where(x => x).Do(x =>
                {
                    Locator.Current.GetService<ICacheService>().DeleteByTag("Session");
                }).Subscribe();
        }
    }
}
