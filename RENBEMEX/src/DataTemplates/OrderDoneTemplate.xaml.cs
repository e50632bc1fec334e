/*
 * Displays a completed order as a list item: when a view model is bound, its text values are
 * copied into the named labels, and a tap plays a shrink-and-restore animation around running the
 * bindable Command.
 */
using System;
using System.Windows.Input;
using Evvoto.Mobile.Core;
using Evvoto.Mobile.Core.XamarinForms;
using ReactiveUI.XamForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RENBEMEX.DataTemplates
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OrderDoneTemplate : ReactiveContentView<Evvoto.Mobile.Core.ViewModel.OrderDoneViewModel>
    {
        public OrderDoneTemplate()
        {
            InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // With no view model there is nothing to show, and returning here avoids a null
            // dereference on its properties.
            if (ViewModel == null) return;
            LocationName.Text = ViewModel.LocationName;
            SiteName.Text     = ViewModel.SiteName;
            Token.Text        = ViewModel.Token;
            DeliveryMethod.Text = ViewModel.DeliveryMethod;
            Date.Text           = ViewModel.Date;
            Currency.Text       = ViewModel.Currency;
            Amount.Text         = ViewModel.Amount;
        }

        /// <summary>
        /// Lets the hosting view bind a command from outside; it defaults to null and flows one way
        /// into this view.
        /// </summary>
        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(OrderDoneTemplate), null,
                BindingMode.OneWay);

        public ICommand Command
        {
            get { return (ICommand) GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public static readonly BindableProperty CommandParameterProperty =
            BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(OrderDoneTemplate), null,
                BindingMode.OneWay);

        public object CommandParameter
        {
            get { return GetValue(CommandParameterProperty); }
            set { SetValue(CommandParameterProperty, value); }
        }

        /// <summary>
        /// Animation of item when it's clicked/pressed
        /// </summary>
        private async void TapGestureRecognizer_OnTapped(object sender, EventArgs e)
        {
            // The content shrinks to 96% of full size over 250 ms before the command runs, so the
            // press is visible.
            await Content.ScaleTo(.96, 250);

            // The command receives the bound view model as its argument; if no command is bound,
            // only the animation plays.
            Command?.Execute(ViewModel);

            await Content.ScaleTo(1, 250);
        }
    }
}
