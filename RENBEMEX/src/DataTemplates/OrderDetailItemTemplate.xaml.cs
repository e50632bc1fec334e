/*
 * Shows one product extra from a ProductExtraViewModel: its title, a checkbox or radio button
 * chosen by the extra's type, and a formatted price. The bindings are made inside WhenActivated
 * and handed to the disposer. A tap passes the view model to whatever Command the parent binds.
 */
using ReactiveUI;
using ReactiveUI.XamForms;
using System;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Evvoto.Mobile.Core.ViewModel.Product;
using Splat;
using Evvoto.Mobile.Core.Interfaces;

namespace RENBEMEX.DataTemplates
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OrderDetailItemTemplate : ReactiveContentView<ProductExtraViewModel>
    {
        public OrderDetailItemTemplate()
        {
            InitializeComponent();

            this.WhenActivated(d =>
            {
                d(this.OneWayBind(ViewModel,
                    vm => vm.Title,
                    v => v.Title.Text));

                // Both selectors are two-way bound to IsSelected, but the Type bindings below keep
                // only one visible.
                d(this.Bind(ViewModel,
                    vm => vm.IsSelected,
                    v => v.Checkbox.IsChecked));

                d(this.OneWayBind(ViewModel,
                    vm => vm.Type,
                    v => v.Checkbox.IsVisible,
                    t => t != ProductDetailType.Single));

                d(this.OneWayBind(ViewModel,
                    vm => vm.Type,
                    v => v.RadioButton.IsVisible,
                    t => t == ProductDetailType.Single));

                d(this.Bind(ViewModel,
                    vm => vm.IsSelected,
                    v => v.RadioButton.IsChecked));

                // The currency service is looked up through Splat on each price change, so an
                // ICurrencyService must be registered first.
                d(this.OneWayBind(ViewModel,
                    vm => vm.Price,
                    v => v.Price.Text,
                    p => Locator.Current.GetService<ICurrencyService>().Format(p)));

                // A price of zero or less hides the label.
                d(this.OneWayBind(ViewModel,
                    vm => vm.Price,
                    v => v.Price.IsVisible,
                    p => p > decimal.Zero));
            });
        }

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(OrderDetailItemTemplate), null);

        /// <summary>
        /// With no Command bound, a tap does nothing; CanExecute is not checked.
        /// </summary>
        private void TapGestureRecognizer_OnTapped(object sender, EventArgs e) => Command?.Execute(ViewModel);
    }
}
