/*
 * Code-behind for an order detail page that wires its view model when the page activates. Two
 * payment interactions are answered by showing a two-button popup and returning true only for the
 * first button. Typing in the promo code box is throttled into a promo lookup, and commands are
 * bound to buttons and tap gesture recognizers. Two view model events switch the chat between
 * read-only and writable. The product list is built in code with a two-column row template, and
 * tapping a row flips that item's selection.
 */
using Evvoto.Mobile.Core.Callbacks;
using Evvoto.Mobile.Core.ViewModel;
using Evvoto.Mobile.Core.XamarinForms.Views;
using RENBEMEX.Views.Controls;
using Splat;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ReactiveUI.XamForms;
using Evvoto.Mobile.Core.ViewModel.Containers;
using ReactiveUI;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Evvoto.Mobile.Builder;
using RENBEMEX.Helpers;
using I18NPortable;
using Evvoto.Mobile.Core.Interfaces;
using Evvoto.Mobile.Core.Constants;
using Rg.Plugins.Popup.Extensions;
using System.Threading.Tasks;

namespace RENBEMEX.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class OrderDetail : BaseView<OrderDetailViewModel>
	{
		public OrderDetail()
		{
			InitializeComponent();

            // The back button title is cleared only on Android. Other platforms keep their default
            // title.
            if(GlobalSetting.Instance.Platform == PlatformEnum.Android)
                NavigationPage.SetBackButtonTitle(this, string.Empty);


            // The page creates its own view model instead of receiving one, so each page instance
            // has a fresh view model.
            BindingContext = new OrderDetailViewModel();

            this.WhenActivated(disposable =>
            {
                // Each handler completes its interaction only after the popup reports a button
                // press, so the view model's awaited call stays pending until the user answers.
                ViewModel.RequestPaymentRejection.RegisterHandler(ctx => HandlePaymentRejectionCallback(ctx));
                ViewModel.RepaymentComplete.RegisterHandler(ctx => HandlePaymentResponseRepaymentCallback(ctx));

                ViewModel.Rating.RegisterHandler(interaction =>
                {
                  ShowRatingDialog(interaction);
                });

                // Throttle emits only after the text has stopped changing for one second. Typing
                // "ABC" quickly therefore triggers a single LoadPromoCode call after the last
                // keystroke, not three.
                Observable.FromEventPattern<TextChangedEventArgs>
                        (
                        eh => PromoCode.TextChanged += eh,
                        eh => PromoCode.TextChanged -= eh
                        ).Throttle(TimeSpan.FromMilliseconds(1000))
                        .ObserveOn(RxApp.MainThreadScheduler).Subscribe(async s =>
                        {
                            // Throttle emits on a timer scheduler, which is why the subscription
                            // first moves back to the main thread. The null check covers a view
                            // model that has been cleared by the time the timer fires.
                            if (ViewModel != null)
                                await ViewModel.LoadPromoCode();
                        }).DisposeWith(disposable);

                this.BindCommand(ViewModel, vm => vm.OpenComplainChatCommand, v => v.OpenComplainFilesButton);
                this.BindCommand(ViewModel, vm => vm.OpenHelpChatCommand, v => v.OpenHelpFilesButton);
                this.BindCommand(ViewModel, vm => vm.ShowOrderDetailMapCommand, v => v.ShowMapCommand);

                // The same command is bound to the first and second gesture recognizers of the
                // image. The image must declare at least two recognizers, or the index lookup
                // throws.
                this.BindCommand(ViewModel, vm => vm.PaymentPopupCommand, v => v.PaymentMethodImage.GestureRecognizers[0]);
                this.BindCommand(ViewModel, vm => vm.PaymentPopupCommand, v => v.PaymentMethodImage.GestureRecognizers[1]);

                this.BindCommand(ViewModel, vm => vm.GetAvailableCardsCommand, v => v.ChangePaymentCommand);
                this.BindCommand(ViewModel, vm => vm.CloseAvailableCardsCommand, v => v.CloseCardSelectionCommand);

                // A new message tapped makes the chat writable, and the handler below makes it
                // read-only again when a message-read tap arrives. The last event received wins.
                Observable.FromEventPattern
                                       (
                                       eh => ViewModel.OnNewMessageTapped += eh,
                                       eh => ViewModel.OnNewMessageTapped -= eh
                                       ).ObserveOn(RxApp.MainThreadScheduler).Subscribe(s =>
                                       {
                                           if (ViewModel != null)
                                           {
                                               ViewModel.ChatReadOnly = false;
                                           }
                                       }).DisposeWith(disposable);

                Observable.FromEventPattern
                                       (
                                       eh => ViewModel.OnMessageReadTapped += eh,
                                       eh => ViewModel.OnMessageReadTapped -= eh
                                       ).ObserveOn(RxApp.MainThreadScheduler).Subscribe(s =>
                                       {
                                           if (ViewModel != null)
                                           {
                                               ViewModel.ChatReadOnly = true;
                                           }
                                       }).DisposeWith(disposable);
            });

            // Each product row gives the name 70 star units and the price 30, so the name takes
            // 70% of the width and the price 30%.
            ProductsList.ItemTemplate = new DataTemplate(() =>
            {
                var grid = new Grid()
                {
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = new GridLength(70.0, GridUnitType.Star) },
                        new ColumnDefinition {Width = new GridLength(30.0, GridUnitType.Star) }
                    }
                };

                var productName = new Label
                {
                    FontAttributes = Xamarin.Forms.FontAttributes.None,
                    FontSize = 14,
                    TextColor = Color.FromRgb(45, 45, 45)
                };
                productName.SetBinding(Label.TextProperty, nameof(OrderDetailProductExtra.Name));
                // Adding without a position places the name in column 0, row 0.
                grid.Children.Add(productName);

                var productPrice = new Label
                {
                    FontAttributes = Xamarin.Forms.FontAttributes.None,
                    FontSize = 14,
                    TextColor = Color.FromRgb(45, 45, 45),
                    HorizontalTextAlignment = TextAlignment.End,
                };
                // The price label is hidden for items whose ShowPrice is false, leaving only the
                // name visible.
                productPrice.SetBinding(Label.IsVisibleProperty, nameof(OrderDetailProductExtra.ShowPrice));
                productPrice.SetBinding(Label.TextProperty, nameof(OrderDetailProductExtra.PriceValue));
                // The price goes to column 1, row 0, right-aligned against the name.
                grid.Children.Add(productPrice, 1, 0);

                return grid;
            });

            // The list is disabled while the tapped item's selection flips, then enabled again.
            // The tapped item must be an OrderDetailProductExtra for the cast to succeed.
            ProductsList.ItemTapped += (sender, e) =>
            {
                var listView = sender as ListView;

                listView.IsEnabled = false;

                var viewModel = (OrderDetailProductExtra)e.Item;

                // Tapping toggles the selection, so a second tap on the same row deselects it.
                viewModel.IsSelected = !viewModel.IsSelected;

                listView.IsEnabled = true;
            };

        }

        private async Task HandlePaymentResponseRepaymentCallback(IInteractionContext<RepaymentContainer, bool> context)
        {
            // The first button is "Ok" and the second "No". Only the first counts as an
            // affirmative answer below.
            var options = new Popups.PopupOption
            {
                Title = "ddd".Translate(),
                Message = "Client successfully pay".Translate(),
                Button1Text = "Ok".Translate(),
                Button2Text = "No".Translate()
            };

            var popup = new RENBEMEX.Views.Popups.Popup(this, options, true);

            // The popup is pushed only when the main page is a NavigationPage; otherwise nothing
            // is shown and the awaited output below never arrives, so the interaction is never
            // answered.
            if (Application.Current.MainPage is NavigationPage nav)
                await nav.Navigation.PushPopupAsync(popup);

            // Take(1) makes the interaction answered exactly once, with the first button press;
            // the awaited sequence then completes on its own, so it is not tied to the activation
            // disposables.
            var result = await popup.Output.Take(1).ObserveOn(RxApp.MainThreadScheduler);
            // The interaction receives true only when the pressed button's key matches the first
            // button. The second button, or any other key, gives false.
            context.SetOutput(result.ResultKey == RENBEMEX.Views.Popups.Popup.Button1Key);
        }


        private async Task HandlePaymentRejectionCallback(IInteractionContext<RejectionContainer, bool> context)
        {
            // The first button confirms the declined-card message, and the second offers choosing
            // another card.
            var options = new Popups.PopupOption
            {
                Title = "client_credit_card".Translate(),
                Message = "client_credit_card_declined".Translate(),
                Button1Text = "Ok".Translate(),
                Button2Text = "select_another_credit_card".Translate()
            };

            var popup = new RENBEMEX.Views.Popups.Popup(this, options, true);

            if (Application.Current.MainPage is NavigationPage nav)
                await nav.Navigation.PushPopupAsync(popup);

            var result = await popup.Output.Take(1).ObserveOn(RxApp.MainThreadScheduler);
            // True means the user pressed "Ok". False means they chose the button for selecting
            // another credit card, or any other key arrived.
            context.SetOutput(result.ResultKey == RENBEMEX.Views.Popups.Popup.Button1Key);
        }

    }
}
