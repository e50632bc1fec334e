using System;
using Splat;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Evvoto.Mobile.Core.Interfaces;
using Evvoto.Mobile.Core.Models;
using ReactiveUI;
using ReactiveUI.XamForms;

namespace RENBEMEX.DataTemplates
{
   [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BasketProductExtraTemplate : ReactiveContentView<BasketProductExtra>
    {
        public BasketProductExtraTemplate()
        {
            InitializeComponent();

            // Bindings are disposed on deactivation.
            this.WhenActivated(dispose =>
            {

                dispose(this.OneWayBind(ViewModel, vm => vm.Name, v => v.Name.Text,
                  t => t.Trim()));
                // Zero or negative prices hide the price label; a free extra's name still shows
                // when it was chosen (one of a multiple-quantity group only with a quantity above 0).
                dispose(this.OneWayBind(ViewModel, vm => vm.Price, v => v.IsVisible,
                    p => p > 0 || !ViewModel.IsMultiple || ViewModel.Quantity > 0));
                dispose(this.OneWayBind(ViewModel, vm => vm.Price, v => v.Price.IsVisible,
                    p => p > 0));
                // The currency service is looked up on every price change, so one must be
                // registered with Splat before any price is bound.
                dispose(this.OneWayBind(ViewModel, vm => vm.Price, v => v.Price.Text,
                    p => Locator.Current.GetService<ICurrencyService>().Format(p)));
            });
        }
    }
}
