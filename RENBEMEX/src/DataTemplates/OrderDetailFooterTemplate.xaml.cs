/*
 * Shows a product detail view model's quantity in a footer and wires two tap gestures to its add
 * and remove commands, binding only while the view is active.
 */
using Evvoto.Mobile.Core;
using Evvoto.Mobile.Core.ViewModel;
using ReactiveUI;
using ReactiveUI.XamForms;
using System.Reactive.Disposables;

namespace RENBEMEX.DataTemplates
{
    public partial class OrderDetailFooterTemplate : ReactiveContentView<ProductDetailViewModel>
    {
        public OrderDetailFooterTemplate()
        {
            InitializeComponent();

            // Each binding is passed to d so it is disposed on deactivation and rebuilt on the
            // next activation.
            this.WhenActivated(d =>
            {
                d(this.OneWayBind(ViewModel, vm => vm.Quantity, v => v.Quantity.Text));

                d(this.BindCommand(ViewModel, vm => vm.Add, v => v.TapAdd));

                d(this.BindCommand(ViewModel, vm => vm.Remove, v => v.TapRemove));
            });
        }
    }
}
