/*
 * Code-behind for a Xamarin.Forms menu page that ties its XAML controls to a view model taken from
 * the Splat service locator. The constructor registers BindControls with WhenActivated, so the
 * bindings are made on activation and not at construction time. On activation the page runs the
 * view model's LoadMenu command. It then keeps taps, lists, basket totals, time and store details,
 * and localized labels in sync with view model properties.
 */
namespace RENBEMEX.Views
{
    using Evvoto.Mobile.Core.Models;
    using Evvoto.Mobile.Core.ViewModel;
    using Evvoto.Mobile.Core.XamarinForms.Views;
    using System;
    using System.Linq;
    using System.Reactive;
    using System.Reactive.Disposables;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    using ReactiveUI.XamForms;
    using ReactiveUI;
    using System.Reactive.Linq;
    using Splat;

    
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TabOurMenu : BaseView<TabOurMenuPreferredTimeMultiSelectorViewModel>
	{
		public TabOurMenu ()
		{
			InitializeComponent ();
			this.WhenActivated(BindControls);

			// The view model is resolved after InitializeComponent, so the named XAML controls
			// that the bindings target already exist.
			ViewModel = Locator.Current.GetService<TabOurMenuPreferredTimeMultiSelectorViewModel>();
        }

        void BindControls(Action<IDisposable> d) {
            // Each non-null value of LoadMenu is mapped to Unit and executed. A missing command is
            // skipped rather than invoked.
            this.WhenAnyValue(v => v.ViewModel.LoadMenu).Where(x => x != null).Select(x => Unit.Default).InvokeCommand(this, v => v.ViewModel.LoadMenu);
            // Each binding passed to d is disposed when the page deactivates, which stops updates
            // to off-screen controls.
            d(this.BindCommand(ViewModel, vm => vm.ViewMyOrders, v => v.TapMyOrders));
            d(this.BindCommand(ViewModel, vm => vm.Selector, v => v.TapSelector));
            d(this.OneWayBind(ViewModel, vm => vm.LocationName, v => v.SelectedSite.Text));
            d(this.OneWayBind(ViewModel, vm => vm.Categories, v => v.Categories.ItemsSource));
            d(this.OneWayBind(ViewModel, vm => vm.ShowCategories, v => v.Categories.IsVisible));
            d(this.Bind(ViewModel, vm => vm.SelectedCategory, v => v.Categories.SelectedItem));
            // When CanChangeProductCategory is false, the categories list is set to
            // SelectionMode.None and cannot be selected.
            d(this.OneWayBind(ViewModel, vm => vm.CanChangeProductCategory, v => v.Categories.SelectionMode, b => b ? SelectionMode.Single : SelectionMode.None));
            d(this.OneWayBind(ViewModel, vm => vm.Products, v => v.Products.ItemsSource));
            d(this.Bind(ViewModel, vm => vm.SelectedProduct, v => v.Products.SelectedItem));
            // The basket bar appears only for a positive count: 0 hides it and 3 shows it.
            d(this.OneWayBind(ViewModel, vm => vm.TotalBasketProducts, v => v.BasketInformation.IsVisible, x => x > 0));
            d(this.OneWayBind(ViewModel, vm => vm.BasketPrice, v => v.BasketPrice.Text));
            d(this.OneWayBind(ViewModel, vm => vm.TotalBasketProducts, v => v.TotalBasketProducts.Text));
            d(this.OneWayBind(ViewModel, vm => vm.ShowTimeInformation, v => v.TimeInformation.IsVisible));
            // The displayed time follows the current culture, so 14:30 may appear as "14:30" or
            // "2:30 PM".
            d(this.OneWayBind(ViewModel, vm => vm.SelectedTime, v => v.SelectedTime.Text, t => t.ToShortTimeString()));
            d(this.BindCommand(ViewModel, vm => vm.ShowSelector, v => v.TapChangePreferredTime));
            // OpeningTimes becomes the store panel's BindingContext, so that panel's own XAML
            // bindings resolve against it.
            d(this.OneWayBind(ViewModel, vm => vm.OpeningTimes, v => v.StoreInformation.BindingContext));
            d(this.OneWayBind(ViewModel, vm => vm.Loaded, v => v.EmptyContainer.IsVisible));
            d(this.BindCommand(ViewModel, vm => vm.ViewBasket, v => v.TapViewBasket));
            d(this.OneWayBind(ViewModel, vm => vm.ShowTimeSelector, v => v.TimeSelector.IsVisible));
            d(this.BindCommand(ViewModel, vm => vm.ChangeSelectorVisibility, v => v.TapCloseSelector));
            d(this.OneWayBind(ViewModel, vm => vm.Loading, v => v.Loader.IsVisible));
            // Titles and labels are looked up by key in the view model's Strings indexer.
            d(this.OneWayBind(ViewModel, vm => vm.Strings["OurMenu.OurMenuTitle"], v => v.PageTitle.Text));
            d(this.OneWayBind(ViewModel, vm => vm.Strings["OurMenu.OurMenuMyOrders"], v => v.MyOrders.Text));
            d(this.OneWayBind(ViewModel, vm => vm.Strings["OurMenu.ViewBasket"], v => v.ViewBasket.Text));
        }
    }
}
