/*
 * Start page that, while active, shows a localized tap prompt on NextPage and runs the view
 * model's carousel command when TapPage is tapped.
 */
using Evvoto.Mobile.Core;
using Evvoto.Mobile.Core.ViewModel;
using I18NPortable;
using ReactiveUI;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RENBEMEX.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Start
    {
        public Start()
        {
            InitializeComponent();

            // Each binding is passed to d so it is disposed when the page deactivates.
            this.WhenActivated(d =>
            {
                d(this.OneWayBind(ViewModel, vm => vm.Strings["StartView.ClickToStart"], v => v.NextPage.Text));
                d(this.BindCommand(ViewModel, vm => vm.ShowCarouselCommand, v => v.TapPage));
            });
        }
    }
}
