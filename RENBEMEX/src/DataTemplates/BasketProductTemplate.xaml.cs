using System;
using System.Reactive.Disposables;
using Evvoto.Mobile.Core.Interfaces;
using Evvoto.Mobile.Core.Models;
using Evvoto.Mobile.Core.XamarinForms;
using ReactiveUI;
using ReactiveUI.XamForms;
using Splat;
using Xamarin.CommunityToolkit.Helpers;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RENBEMEX.DataTemplates
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BasketProductTemplate : ReactiveContentView<BasketProduct>
    {
        public BasketProductTemplate()
        {
            // Builds the XAML tree, which creates the Name and Price elements that the bindings
            // below write to.
            InitializeComponent();

            // Bindings are made on each activation, and passing them to d disposes them on
            // deactivation.
            this.WhenActivated(d =>
            {
                // Surrounding whitespace is trimmed before display.
                d(this.OneWayBind(ViewModel, vm => vm.ProductName, v => v.Name.Text, t => t.Trim()));
                // The currency service is looked up from the Splat locator each time the price
                // changes.
                d(this.OneWayBind(ViewModel, vm => vm.ProductPrice, v => v.Price.Text, p => Locator.Current.GetService<ICurrencyService>().Format(p)));
            });
        }
    }
}
