using System.Reactive;
using System.Reactive.Linq;
using Evvoto.Mobile.Core.ViewModel;
using Evvoto.Mobile.Core.XamarinForms.Controls;
using Evvoto.Mobile.Core.XamarinForms.Views;
using ReactiveUI;
using Xamarin.Forms;

namespace RENBEMEX.Views
{
    /// <summary>
    /// Confirmation of the orders paid together (one a delivery time), with the way to the user's orders.
    /// </summary>
    public class PaidMultipleOrder : BaseView<PaidMultipleOrderViewModel>
    {
        private readonly TapGestureRecognizer TapClose = new TapGestureRecognizer();
        private readonly Label ThankYou = new Label { FontSize = 22, HorizontalTextAlignment = TextAlignment.Center };
        private readonly Label PaymentProcessed = new Label { FontSize = 16, HorizontalTextAlignment = TextAlignment.Center };
        private readonly Button MyOrder = new Button();
        private readonly LoaderControl Loader = new LoaderControl();

        public PaidMultipleOrder()
        {
            var close = new Grid { HeightRequest = 64, WidthRequest = 64, HorizontalOptions = LayoutOptions.End };
            close.GestureRecognizers.Add(TapClose);
            Content = new Grid
            {
                Children =
                {
                    new StackLayout { Padding = new Thickness(24), Children = { close, ThankYou, PaymentProcessed, MyOrder } },
                    Loader
                }
            };

            this.WhenActivated(d =>
            {
                d(this.WhenAnyValue(v => v.ViewModel.Load).Where(x => x != null).Select(x => Unit.Default).InvokeCommand(this, v => v.ViewModel.Load));
                d(this.BindCommand(ViewModel, vm => vm.Close, v => v.TapClose));
                d(this.BindCommand(ViewModel, vm => vm.MyOrder, v => v.MyOrder));
                d(this.OneWayBind(ViewModel, vm => vm.NavigatingToMyOrder, v => v.Loader.IsVisible));
                d(this.OneWayBind(ViewModel, vm => vm.Strings["PaidOrder.ThankYou"], v => v.ThankYou.Text));
                d(this.OneWayBind(ViewModel, vm => vm.Strings["PaidOrder.PaymentProcessed"], v => v.PaymentProcessed.Text));
                d(this.OneWayBind(ViewModel, vm => vm.Strings["OurMenu.OurMenuMyOrders"], v => v.MyOrder.Text));
            });
        }
    }
}
