/*
 * Shows a title and subtitle whose text is looked up in the view model's Strings table and bound
 * one way to the XAML labels while the view is active.
 */
using Evvoto.Mobile.Core.ViewModel;

using ReactiveUI;
using ReactiveUI.XamForms;

using Xamarin.Forms.Xaml;

namespace RENBEMEX
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MemberCard : ReactiveContentView<BaseViewModel>
    {
        public MemberCard()
        {
            InitializeComponent();

            // Each binding goes to the activation's disposables, so it is disposed when the view
            // deactivates and recreated on the next activation.
            this.WhenActivated(disposables =>
            {
                disposables(this.OneWayBind(ViewModel, vm => vm.Strings["MemberCard.Title"], v => v.Title.Text));
                disposables(this.OneWayBind(ViewModel, vm => vm.Strings["MemberCard.Subtitle"], v => v.Subtitle.Text));
            });
        }
    }
}
