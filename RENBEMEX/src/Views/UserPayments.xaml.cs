/*
 * Binds a user-payments page to its view model: on activation it runs the view model's Load
 * command and wires the back and add-card taps, the card list, the loader and the localized text.
 */
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;

using ReactiveUI;
using ReactiveUI.XamForms;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Evvoto.Mobile.Core.XamarinForms.Views;
using Evvoto.Mobile.Core.ViewModel;

namespace RENBEMEX.Views
{
  [XamlCompilation(XamlCompilationOptions.Compile)]
  public partial class UserPayments: BaseView<UserPaymentsViewModel>
  {
    public UserPayments()
    {
      InitializeComponent();
      
      this.WhenActivated(d => 
      {
         // Invokes Load with Unit.Default once the view model exposes a non-null Load command, so
         // loading starts when the page activates.
         this.WhenAnyValue(v => v.ViewModel.Load)
           .Where(x => x != null)
           .Select(x => Unit.Default)
           .InvokeCommand(this, v => v.ViewModel.Load);
           
        d(this.BindCommand(ViewModel, vm => vm.Back, v => v.TapBack));
        d(this.OneWayBind(ViewModel, vm => vm.Cards, v => v.Cards.ItemsSource));
        d(this.BindCommand(ViewModel, vm => vm.AddCard, v => v.TapAddPayment));
        // The loader shows while any of loading, setting a default or removing is true.
        d(this.WhenAnyValue(v => v.ViewModel.Loading, v => v.ViewModel.SettingDefault, v => v.ViewModel.Removing, (l, s, r) => l || s || r).BindTo(Loader, l => l.IsVisible));
        // Label text comes from the view model's Strings table by key.
        d(this.OneWayBind(ViewModel, vm => vm.Strings["UserPayments.Title"], v => v.PageTitle.Text));
        d(this.OneWayBind(ViewModel, vm => vm.Strings["UserPayments.AddPayment"], v => v.AddPayment.Text));
      });
    }
  }
}
