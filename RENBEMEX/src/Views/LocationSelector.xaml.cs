/*
 * Xamarin.Forms page for LocationSelectorViewModel: each time it is activated, it runs the view
 * model's LoadLocations command, wires the Back command to the back-button behavior, and shows a
 * loader while the view model reports work in progress.
 */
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
        /// <summary>
        /// Target of the Back command binding set up on activation.
        /// </summary>
        public BackButtonBehavior ButtonBehavior { get; set; }
        
        public LocationSelector()
        {
            InitializeComponent();

            this.WhenActivated(d =>
            {
                // Fires once the LoadLocations command exists, passing Unit.Default as its
                // parameter.
                this.WhenAnyValue(x => x.ViewModel.LoadLocations)
                    .Where(x => x != null)
                    .Select(x => Unit.Default)
                    .InvokeCommand(this, x => x.ViewModel.LoadLocations);

                // Disposed through d when the page deactivates.
                d(this.BindCommand(ViewModel, vm => vm.Back, v => v.ButtonBehavior));

                // The loader shows while Loading or Selecting is set.
                d(this.WhenAnyValue(v => v.ViewModel.Loading, v => v.ViewModel.Selecting, (loading, selecting) => loading || selecting)
                    .BindTo(this, v => v.LoaderControl.IsVisible));
            });
        }
    }
}
