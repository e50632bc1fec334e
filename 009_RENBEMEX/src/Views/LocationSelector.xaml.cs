using System.Reactive;
using System.Reactive.Linq;
using Evvoto.Mobile.Core.ViewModel;
using Evvoto.Mobile.Core.XamarinForms.Views;
using ReactiveUI;
using ReactiveUI.XamForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RENBEMEX.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LocationSelector : BaseView<LocationSelectorViewModel>
    {
        public BackButtonBehavior ButtonBehavior { get; set; }
        
        public LocationSelector()
        {
            InitializeComponent();

            this.WhenActivated(d =>
            {
                // Waits until the view model and its command exist, so loading starts once the
                // page is activated and bound.
                this.WhenAnyValue(x => x.ViewModel.LoadLocations)
                    .Where(x => x != null)
                    .Select(x => Unit.Default)
                    .InvokeCommand(ViewModel.LoadLocations);

                d(this.BindCommand(ViewModel, vm => vm.Back, v => v.ButtonBehavior));

                d(this.OneWayBind(ViewModel, vm => vm.Loading, v => v.LoaderControl.IsVisible));
                // Both bindings write the same IsVisible, so the loader shows whatever Loading or
                // Selecting last changed to, not their combination.
                d(this.OneWayBind(ViewModel, vm => vm.Selecting, v => v.LoaderControl.IsVisible));
            });
        }
    }
}
