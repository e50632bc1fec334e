using System;
using System.Reactive;
using System.Reactive.Linq;
using Evvoto.Mobile.Core.ViewModel;
using Evvoto.Mobile.Core.XamarinForms.Controls;
using Evvoto.Mobile.Core.XamarinForms.Views;
using RENBEMEX.DataTemplates;
using ReactiveUI;
using Xamarin.Forms;

namespace RENBEMEX.Views
{
    /// <summary>
    /// Checkout of an order brought to a room: the site, the items, the points they earn, the total and the
    /// ways to pay.
    /// </summary>
    public class CheckoutRoom : BaseView<CheckoutRoomViewModel>
    {
        private readonly TapGestureRecognizer TapBack = new TapGestureRecognizer();
        private readonly Label PageTitle = new Label { FontSize = 22, Padding = new Thickness(48, 16, 0, 16) };
        private readonly Label SiteName = new Label { FontSize = 16 };
        private readonly Label Points = new Label();
        private readonly Label TotalPrice = new Label { FontSize = 22 };
        private readonly Button PayWithPoints = new Button();
        private readonly Button PayWithDefault = new Button();
        private readonly LoaderControl Loader = new LoaderControl();

        public CheckoutRoom()
        {
            var header = new Grid { Children = { PageTitle } };
            header.GestureRecognizers.Add(TapBack);
            var items = new StackLayout();
            items.SetBinding(BindableLayout.ItemsSourceProperty, nameof(CheckoutRoomViewModel.Items));
            BindableLayout.SetItemTemplate(items, new DataTemplate(() => new BasketProductTemplate()));
            Content = new Grid
            {
                Children =
                {
                    new ScrollView
                    {
                        Content = new StackLayout
                        {
                            Padding = new Thickness(16, 0),
                            Children = { header, SiteName, items, Points, TotalPrice, PayWithPoints, PayWithDefault }
                        }
                    },
                    Loader
                }
            };

            this.WhenActivated(d =>
            {
                d(this.WhenAnyValue(v => v.ViewModel.Load).Where(x => x != null).Select(x => Unit.Default).InvokeCommand(this, v => v.ViewModel.Load));
                d(this.BindCommand(ViewModel, vm => vm.Back, v => v.TapBack));
                d(this.OneWayBind(ViewModel, vm => vm.Strings["Basket.Room"], v => v.PageTitle.Text));
                d(this.OneWayBind(ViewModel, vm => vm.SiteName, v => v.SiteName.Text));
                d(this.OneWayBind(ViewModel, vm => vm.Points, v => v.Points.Text));
                d(this.OneWayBind(ViewModel, vm => vm.TotalPrice, v => v.TotalPrice.Text));
                d(this.OneWayBind(ViewModel, vm => vm.CanPayWithPoints, v => v.PayWithPoints.IsVisible));
                d(this.OneWayBind(ViewModel, vm => vm.PayWithPointsText, v => v.PayWithPoints.Text));
                d(this.BindCommand(ViewModel, vm => vm.PayWithPoints, v => v.PayWithPoints));
                d(this.OneWayBind(ViewModel, vm => vm.UserCreditCard, v => v.PayWithDefault.IsVisible, x => x != null));
                d(this.OneWayBind(ViewModel, vm => vm.UserCreditCard, v => v.PayWithDefault.Text));
                d(this.BindCommand(ViewModel, vm => vm.PayWithDefault, v => v.PayWithDefault));
                d(this.WhenAnyValue(v => v.ViewModel.Paying, v => v.ViewModel.Confirming, (paying, confirming) => paying || confirming)
                    .BindTo(this, v => v.Loader.IsVisible));
            });
        }
    }
}
