/*
 * Displays a product's detail page by binding ProductDetailViewModel members to the XAML controls.
 * All work happens inside WhenActivated: each binding's subscription is handed to d, so bindings
 * live only while the view is active and are disposed on deactivation. On activation the view also
 * invokes the view model's GetMaxItems command. The price text goes through the registered
 * currency service, and the add-to-basket label goes through translation.
 */
using System.Reactive;
using System.Reactive.Linq;
using Evvoto.Mobile.Core;
using Evvoto.Mobile.Core.Interfaces;
using Evvoto.Mobile.Core.ViewModel;
using Evvoto.Mobile.Core.XamarinForms.Views;
using ReactiveUI;
using ReactiveUI.XamForms;
using Splat;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Format = I18NPortable.Extensions;

namespace RENBEMEX.Views
{
    public partial class ProductDetail : BaseView<ProductDetailViewModel>
    {
        public ProductDetail()
        {
            // Must run before the bindings so the named XAML controls exist when they are bound.
            InitializeComponent();
            this.WhenActivated(d =>
            {
                // Emits whenever ViewModel or its GetMaxItems property changes. Null values are
                // filtered out, so the command runs only once one is present, and each emission
                // then invokes it with Unit.
                d(this
                    .WhenAnyValue(v => v.ViewModel.GetMaxItems)
                    .Where(x => x != null)
                    .Select(x => Unit.Default)
                    .InvokeCommand(this, v => v.ViewModel.GetMaxItems));

                d(
                    this.OneWayBind(
                        this.ViewModel,
                        vm => vm.Groups,
                        v => v.Groups.ItemsSource));
                
                d(this.BindCommand(
                    this.ViewModel,
                    vm => vm.Back,
                    v => v.TapBack));
                
                // Quantity is bound twice, here as plain text and below inside the add-to-basket
                // label, so one change updates both controls.
                d(
                    this.OneWayBind(
                        this.ViewModel,
                        vm => vm.Quantity,
                        v => v.Quantity.Text)
                );
                
                d(this.BindCommand(
                    this.ViewModel,
                    vm => vm.Add,
                    v => v.TapAdd));
                
                // The add control's visibility follows CanAddVisible; the remove control below
                // follows CanRemoveVisible in the same way.
                d(
                    this.OneWayBind(
                        this.ViewModel,
                        vm => vm.CanAddVisible,
                        v => v.TapAddFilter.IsVisible)
                );
                
                d(this.BindCommand(
                    this.ViewModel,
                    vm => vm.Remove,
                    v => v.TapRemove));
                
                d(
                    this.OneWayBind(
                        this.ViewModel,
                        vm => vm.CanRemoveVisible,
                        v => v.TapRemoveFilter.IsVisible)
                );
                
                d(
                    this.OneWayBind(
                        this.ViewModel,
                        vm => vm.Calories,
                        v => v.Calories.Text)
                );
                
                // ICurrencyService is resolved from Splat's locator on every FinalPrice change, so
                // a service must be registered before this view activates.
                d(
                    this.OneWayBind(
                        this.ViewModel,
                        vm => vm.FinalPrice,
                        v => v.Price.Text,
                        p => Locator.Current.GetService<ICurrencyService>().Format(p))
                );
                
                // The quantity is passed as the argument to the "ProductDetail.AddToBasket"
                // translation.
                d(
                    this.OneWayBind(
                        this.ViewModel,
                        vm => vm.Quantity,
                        v => v.AddBasket.Text,
                        q => Format.Translate("ProductDetail.AddToBasket", q))
                );
                
                d(this.BindCommand(
                    this.ViewModel,
                    vm => vm.AddToBasket,
                    v => v.TapAddToBasket));
                
                // The title comes from the view model's Strings dictionary under this key.
                d(
                    this.OneWayBind(
                        this.ViewModel,
                        vm => vm.Strings["ProductDetail.QuantityTitle"],
                        v => v.QuantityTitle.Text)
                );
            });
        }
    }
}
