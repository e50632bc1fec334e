/*
 * Binds three view-model commands to tapped controls in the XAML page while the page is active,
 * and takes its view model from the Splat service locator.
 */
using Evvoto.Mobile.Core.XamarinForms.Views;
using RENBEMEX.ViewModels;
using ReactiveUI;
using ReactiveUI.XamForms;
using Splat;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RENBEMEX.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TabServices : BaseView<TabServicesViewModel>
    {
        public TabServices()
        {
            InitializeComponent();

            // Each binding is passed to d, so it is disposed when the view deactivates.
            this.WhenActivated(d =>
            {
                d(this.BindCommand(ViewModel, vm => vm.Site, v => v.TapSite));
                d(this.BindCommand(ViewModel, vm => vm.Weekly, v => v.TapWeekly));
                d(this.BindCommand(ViewModel, vm => vm.Feedback, v => v.TapFeedback));
            });

            // If no TabServicesViewModel is registered, GetService returns null and the bindings
            // have no commands.
            ViewModel = Locator.Current.GetService<TabServicesViewModel>();
        }
    }
}
