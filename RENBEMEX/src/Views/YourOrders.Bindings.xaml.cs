/*
 * Wires the orders page to its view model. Each order row gets a template whose command binds to
 * the view model's Select. Once the page is loaded, it runs Load when that command exists, binds
 * the list, loader, tab and start buttons and localized texts, and slides a selector as IsToday
 * changes.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using Evvoto.Mobile.Core.ViewModel;
using Evvoto.Mobile.Core.XamarinForms.Views;
using RENBEMEX.DataTemplates;
using I18NPortable;
using ReactiveUI;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RENBEMEX.Views {
	[XamlFilePath("Views/Order/YourOrders.xaml")]
	public partial class YourOrders : BaseView<YourOrdersViewModel> {
		public YourOrders() {
			InitializeComponent();

			// The row's own binding context is its order item, so Select is looked up on the
			// nearest ancestor binding context of type YourOrdersViewModel.
			Orders.ItemTemplate = new DataTemplate(() => {
				var template = new OrderDoneTemplate();
				template.SetBinding(OrderDoneTemplate.CommandProperty,
					new Binding("Select", source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(YourOrdersViewModel))));
				return template;
			});

			Loaded(disposable => {
				// Waits until the Load command is non-null, so it still runs if the command
				// appears after loading.
				this.WhenAnyValue(v => v.ViewModel.Load)
					.Where( x => x != null)
					.Select(x => Unit.Default)
					.InvokeCommand(this, v => v.ViewModel.Load);

				disposable(this.OneWayBind(ViewModel, vm => vm.Orders, v => v.Orders.ItemsSource));
				disposable(this.OneWayBind(ViewModel, vm => vm.Loading, v => v.Loader.IsVisible));

				disposable(this.BindCommand(this.ViewModel, vm => vm.Back, v => v.TapBack));
				// Both tab taps go to the same ChangeDate command.
				disposable(this.BindCommand(this.ViewModel, vm => vm.ChangeDate, v => v.TapToday));
				disposable(this.BindCommand(this.ViewModel, vm => vm.ChangeDate, v => v.TapPrevious));

				disposable(this.OneWayBind(ViewModel, vm => vm.ShowStartOrdering, v => v.StartOrdering.IsVisible));

				disposable(this.BindCommand(ViewModel, vm => vm.StartOrdering, v => v.StartOrdering));

				disposable(this.WhenAnyValue(v => v.ViewModel.IsToday)
					.Do(SelectorChanged)
					.Subscribe());

				disposable(this.OneWayBind(ViewModel, vm => vm.Strings[("YourOrdersView.Title")], v => v.PageTitle.Text));
				disposable(this.OneWayBind(ViewModel, vm => vm.Strings[("YourOrdersView.Today")], v => v.Today.Text));
				disposable(this.OneWayBind(ViewModel, vm => vm.Strings[("YourOrdersView.Previous")], v => v.Previous.Text));
				disposable(this.OneWayBind(ViewModel, vm => vm.Strings[("YourOrdersView.NoOrdersTitle")], v => v.NoOrdersTitle.Text));
				disposable(this.OneWayBind(ViewModel, vm => vm.Strings[("YourOrdersView.NoOrdersHowTo")], v => v.NoOrdersHowTo.Text));
				disposable(this.OneWayBind(ViewModel, vm => vm.Strings[("YourOrdersView.StartOrdering")], v => v.StartOrdering.Text));

			});
		}

		/// <summary>
		/// The selector moves to half the screen width in device-independent units. For example,
		/// 1080 pixels at density 3 gives 1080/2/3 = 180. It moves back to 0 only when already
		/// offset right.
		/// </summary>
		private async void SelectorChanged(bool isToday) {
			var x = Selector.TranslationX;
			if (isToday && x > 0) {
				await Selector.TranslateTo(0, 0, 250, Easing.CubicInOut);
			}

			if (!isToday) {
				var width = DeviceDisplay.MainDisplayInfo.Width / 2 / DeviceDisplay.MainDisplayInfo.Density;
				await Selector.TranslateTo(width, 0, 250, Easing.CubicInOut);
			}
		}


	}
}
