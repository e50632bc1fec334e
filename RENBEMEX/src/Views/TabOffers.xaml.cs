/*
 * Code-behind for the offers tab: once activated, it runs the view model's Load command and binds
 * the offer list and localized title to the page's controls, with the view model taken from the
 * Splat service locator.
 */
using Evvoto.Mobile.Core;
using Evvoto.Mobile.Core.Models;
using Evvoto.Mobile.Core.ViewModel;
using Evvoto.Mobile.Core.XamarinForms.Views;
using RENBEMEX;
using I18NPortable;
using ReactiveUI;
using Splat;
using System.Reactive;
using System.Reactive.Linq;
using Xamarin.Forms.Xaml;

namespace RENBEMEX.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TabOffers : BaseView<TabOffersViewModel >
    {
        public TabOffers()
        {
            InitializeComponent();

            this.WhenActivated(d =>
            {
                // Each non-null Load value triggers one invocation, run on the task pool instead
                // of the UI thread.
                this.WhenAnyValue(x => x.ViewModel.Load).Where(x => x != null).Select(x => Unit.Default).ObserveOn(RxApp.TaskpoolScheduler).InvokeCommand(this, v => v.ViewModel.Load);

                d(this.OneWayBind(ViewModel, vm => vm.Offers, v => v.Offers.ItemsSource));
                d(this.OneWayBind(ViewModel, vm => vm.Strings["Offers.OfferTitle"], v => v.OffersTitle.Text));
            });

            // Assigned after the activation handler is registered.
            ViewModel = Locator.Current.GetService<TabOffersViewModel>();
        }
    }
}
