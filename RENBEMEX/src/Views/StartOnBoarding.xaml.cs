/*
 * Wires an onboarding page's carousel, its position indicator and a skip control to the view model
 * through ReactiveUI bindings. The bindings are made when the page activates and are released when
 * it deactivates.
 */
using ReactiveUI;
using ReactiveUI.XamForms;
using System.Reactive;
using Evvoto.Mobile.Core.ViewModel;
using Evvoto.Mobile.Core.XamarinForms.Views;

using System.Reactive.Disposables;
using RENBEMEX.Datatemplates;
using Evvoto.Mobile.Core;
using I18NPortable;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DisposeWithMixins = System.Reactive.Disposables.DisposableMixins;

namespace RENBEMEX.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StartOnBoarding : BaseView<Evvoto.Mobile.Core.ViewModel.StartOnBoardingViewModel>
    {
        public StartOnBoarding()
        {
            InitializeComponent();
            // The disposables passed to BindView are disposed on deactivation, so the bindings do
            // not pile up when the page is shown again.
            this.WhenActivated(BindView);
        }

        private void BindView(CompositeDisposable disposables)
        {
            DisposeWithMixins.DisposeWith(this.OneWayBind(ViewModel, vm => vm.Items, v => v.Carousel.ItemsSource), disposables);

            // Two-way, so a swipe updates vm.Position, which in turn drives the indicator and the
            // skip control.
            DisposeWithMixins.DisposeWith(
                this.Bind(ViewModel, vm => vm.Position, v => v.Carousel.Position), disposables);

            DisposeWithMixins.DisposeWith(this.OneWayBind(ViewModel, vm => vm.Items, v => v.Indicator.ItemsSource), disposables);

            DisposeWithMixins.DisposeWith(this.OneWayBind(ViewModel, vm => vm.Position, v => v.Indicator.Position), disposables);

            DisposeWithMixins.DisposeWith(this.OneWayBind(ViewModel, vm => vm.Strings["OnBoarding.Skip"], v => v.Skip.Text), disposables);

            // Skip is visible only while Position is below 2: positions 0 and 1 show it, and
            // position 2 hides it.
            DisposeWithMixins.DisposeWith(this.OneWayBind(ViewModel, vm => vm.Position, v => v.Skip.IsVisible, p => p < 2), disposables);

            // Both commands are attached to the TapNext and TapSkip elements of the view.
            DisposeWithMixins.DisposeWith(
                this.BindCommand(ViewModel, vm => vm.NextCommand, v => v.TapNext), disposables);

            DisposeWithMixins.DisposeWith(
                this.BindCommand(ViewModel, vm => vm.SkipCommand, v => v.TapSkip), disposables);
        }
    }
}
