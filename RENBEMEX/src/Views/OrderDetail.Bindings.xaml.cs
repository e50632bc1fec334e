/*
 * Connects the order detail page to its view model through ReactiveUI bindings. The back tap runs
 * the view model's Close command. Loading, pickup, token and label text flow one way from the view
 * model into controls. Each binding's disposable goes to the caller's delegate.
 */
using System;
using System.Reactive.Linq;
using Evvoto.Mobile.Core.ViewModel;
using Evvoto.Mobile.Core.XamarinForms.Views;
using ReactiveUI;
using ReactiveUI.XamForms;
using Xamarin.Forms.Xaml;

namespace RENBEMEX.Views
{
    [XamlFilePath("Views/Order/OrderDetail.xaml")]
	public partial class OrderDetail : BaseView<OrderDetailViewModel>
	{
        /// <summary>
        /// The caller's d owns every returned IDisposable, so disposing what d collected stops all
        /// these bindings together.
        /// </summary>
        private void SetupBindings(Action<System.IDisposable> d)
        {
            d(this.BindCommand(ViewModel, vm => vm.Close, v => v.TapBack));
            d(this.OneWayBind(ViewModel, vm => vm.Loading, v => v.Loader.IsVisible));
            d(this.OneWayBind(ViewModel, vm => vm.CollectionDate, v => v.CollectionDate.Text));
            // Time and table number are mutually exclusive: an empty or null table number shows
            // the collection time, otherwise the table number is shown. The two containers'
            // bindings must use opposite tests of the same value, or both or neither could appear.
            d(this.OneWayBind(ViewModel, vm => vm.TableNumber, v => v.CollectionTimeContainer.IsVisible, string.IsNullOrEmpty));
            // The time text is bound even when its container is hidden, so only the container's
            // visibility decides whether it shows.
            d(this.OneWayBind(ViewModel, vm => vm.CollectionTime, v => v.CollectionTime.Text));
            d(this.OneWayBind(ViewModel, vm => vm.TableNumber, v => v.TableNumberContainer.IsVisible, t => !string.IsNullOrEmpty(t)));
            d(this.OneWayBind(ViewModel, vm => vm.TableNumber, v => v.TableNumber.Text));
            d(this.OneWayBind(ViewModel, vm => vm.SelectedLocation, v => v.SelectedLocation.Text));
            d(this.OneWayBind(ViewModel, vm => vm.OpeningTime, v => v.OpeningTime.Text));
            d(this.OneWayBind(ViewModel, vm => vm.OrderToken, v => v.OrderToken.Text));
            // Labels come from the view model's Strings lookup by fixed keys, so each key here
            // must exist in that table.
            d(this.OneWayBind(ViewModel, vm => vm.Strings["OrderDetail.Title"], v => v.PageTitle.Text));
            d(this.OneWayBind(ViewModel, vm => vm.Strings["OrderDetail.OrderSummary"], v => v.OrderSummary.Text));
            d(this.OneWayBind(ViewModel, vm => vm.Strings["OrderDetail.PickupDetails"], v => v.PickupDetails.Text));
            d(this.OneWayBind(ViewModel, vm => vm.Strings["OrderDetail.PointsCollected"], v => v.PointsCollected.Text));
            d(this.OneWayBind(ViewModel, vm => vm.Strings["OrderDetail.Total"], v => v.Total.Text));
            d(this.OneWayBind(ViewModel, vm => vm.Strings["OrderDetail.OrderNumber"], v => v.OrderNumber.Text));
        }

    }
}
