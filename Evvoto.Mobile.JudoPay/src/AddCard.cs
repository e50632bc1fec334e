/*
 * Registers a card through the base RegisterCardPage and turns its payment result into either an
 * error message or a registered-card record on AddCardViewModel. Both constructors run Init. Init
 * fills a missing consumer reference from the user service and styles the Shell chrome. It also
 * answers view-model interactions with alerts while the page is active and subscribes to the card
 * result event. ViewModel is held in a bindable property that mirrors BindingContext.
 */
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Subjects;
using Evvoto.Mobile.Core;
using Evvoto.Mobile.Core.Crypto;
using Evvoto.Mobile.Core.Interactions;
using Evvoto.Mobile.Core.Interfaces;
using Evvoto.Mobile.Core.Models.Api;
using Evvoto.Mobile.Core.ViewModel.Payments;
using I18NPortable;
using JudoDotNetXamarin;
using JudoPayDotNet.Models;
using Newtonsoft.Json;
using ReactiveUI;
using Splat;
using Xamarin.Forms;

namespace Evvoto.Mobile.JudoPay
{
    public class AddCard : RegisterCardPage, IViewFor<AddCardViewModel>
    {
        /// <summary>
        /// Copied from the Judo instance in Init and later placed in the registered card, because
        /// the receipt handler builds the card from this stored value.
        /// </summary>
        private string _paymentReference;

        public AddCard(Judo judo, PaymentDefaultsViewModel defaults) : base(judo, defaults) { Init(judo); }

        public AddCard(Judo judo) : base(judo)
        {
            Init(judo);
        }

        private void Init(Judo judo)
        {
            var config = Locator.Current.GetService<IJudoTheming>();
            var userSvc = Locator.Current.GetService<IUserService>();
            _paymentReference = judo.PaymentReference;
            // The consumer reference is filled only when Judo has none and the user service has a
            // non-empty one, so an existing reference is never overwritten.
            if (string.IsNullOrEmpty(judo.ConsumerReference))
            {
                if (!string.IsNullOrEmpty(userSvc.ConsumerReference))
                {
                    judo.ConsumerReference = userSvc.ConsumerReference;
                }
            }

            // Hides the tab bar and shows a nav bar coloured from IJudoTheming, for this page
            // only.
            Shell.SetTabBarIsVisible(this, false);
            Shell.SetNavBarIsVisible(this, true);
            Shell.SetBackgroundColor(this, config.AddCardNavbarColor);
            Shell.SetTitleColor(this, config.AddCardNavbarTitleColor);

            // The handler is registered on each activation and disposed through d on deactivation,
            // so no handler outlives the active page.
            this.WhenActivated(d =>
            {
                ViewModel.UserInteraction.RegisterHandler(async interaction =>
                {
                    switch (interaction.Input.InteractionType)
                    {
                        // Info shows a one-button alert and answers true once it is dismissed.
                        case InteractionType.Info:
                            await DisplayAlert(
                                interaction.Input.Title,
                                interaction.Input.Message,
                                interaction.Input.Cancel
                            );

                            interaction.SetOutput(true);
                            break;
                        // YesNo answers true when the translated register button is pressed and
                        // false for the translated cancel button.
                        case InteractionType.YesNo:
                            var result = await DisplayAlert(
                                interaction.Input.Title,
                                interaction.Input.Message,
                                "Alert.RegisterText".Translate(),
                                "Alert.CancelText".Translate()
                            );

                            interaction.SetOutput(result);
                            break;
                        // Notification and any unlisted type are answered true without showing
                        // anything, so the interaction still gets an output.
                        case InteractionType.Notification:
                        default:
                            interaction.SetOutput(true);
                            break;
                    }
                }).DisposeWith(d);
            });

            // Card results from the base page arrive in ResultHandlerResult.
            ResultHandler += ResultHandlerResult;
        }

        /// <summary>
        /// The checks run in order (missing response with an error, a Result other than "Success",
        /// then a response that is not a PaymentReceiptModel), and each one sets ViewModel.Error
        /// and stops before any card is built.
        /// </summary>
        private void ResultHandlerResult(object sender, IResult<ITransactionResult> e)
        {
            if (e.Response == null && e.HasError)
            {
                ViewModel.Error = e.Error.Message;
                return;
            }

            if (!e.Response.Result.Equals("Success"))
            {
                ViewModel.Error = e.Response.Message;
                return;
            }


            if (!(e.Response is PaymentReceiptModel response))
            {
                ViewModel.Error = "Error";
                return;
            }

            try
            {
                var cacheService = Locator.Current.GetService<ICacheService>();
                if (!string.IsNullOrEmpty(response.CardDetails.EndDate))
                {
                    // Only digits are kept, so an end date of "12/25" becomes "1225", giving month
                    // 12 and year 25. Any count of digits other than four skips caching.
                    var chars = response.CardDetails.EndDate.ToCharArray();
                    var sb = new System.Text.StringBuilder();
                    foreach (var c in chars)
                    {
                        if (char.IsDigit(c))
                        {
                            sb.Append(c);
                        }
                    }

                    if (sb.Length == 4)
                    {
                        var month = int.Parse(sb.ToString().Substring(0, 2));
                        var year = int.Parse(sb.ToString().Substring(2, 2));
                        var exp = new ExpirationDate(month, year);
                        // The expiry is stored as JSON under a key built from the card token, so
                        // it can be looked up by token.
                        cacheService.Set(
                            CacheKeys.CardExpiration(response.CardDetails.CardToken),
                            JsonConvert.SerializeObject(exp)
                        );
                    }
                }
            }
            catch (Exception ex)
            {
                // A failure while caching is only reported, and the card is still registered
                // below.
                var ac = Locator.Current.GetService<IAppCenterService>();
                ac.GenerateReport(ex);
            }

            // cardId is set to -1. The other fields come from the receipt, plus the payment
            // reference kept in Init.
            ViewModel.CardRegistered = new ApiUserCreditCard
            {
                cardId = -1,
                cardToken = response.CardDetails.CardToken,
                lastDigits = response.CardDetails.CardLastfour,
                cardType = response.CardDetails.CardType.ToString(),
                consumerReference = response.Consumer.YourConsumerReference,
                consumerToken = response.Consumer.ConsumerToken,
                paymentReference = _paymentReference,
                amount = response.Amount,
                receiptId = response.ReceiptId
            };
        }

        /// <summary>
        /// Backing store for ViewModel. Each change copies the new value into BindingContext
        /// through OnViewModelChanged.
        /// </summary>
        public static readonly BindableProperty ViewModelProperty = BindableProperty.Create(
            nameof(ViewModel),
            typeof(AddCardViewModel),
            typeof(IViewFor<AddCardViewModel>),
            default(AddCardViewModel),
            BindingMode.OneWay,
            propertyChanged: OnViewModelChanged);

        protected readonly System.Reactive.Disposables.CompositeDisposable SubscriptionDisposables =
            new System.Reactive.Disposables.CompositeDisposable();

        public AddCardViewModel ViewModel
        {
            get => (AddCardViewModel) GetValue(ViewModelProperty);
            set => SetValue(ViewModelProperty, value);
        }

        /// <summary>
        /// Together with OnViewModelChanged, this keeps BindingContext and ViewModel on the same
        /// object whichever is set first. A context of another type makes ViewModel null.
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            ViewModel = BindingContext as AddCardViewModel;
        }

        private static void OnViewModelChanged(BindableObject bindableObject, object oldValue, object newValue)
        {
            bindableObject.BindingContext = newValue;
        }

        /// <summary>
        /// The explicit member used through the non-generic IViewFor interface. Its cast throws
        /// InvalidCastException for a value that is not an AddCardViewModel.
        /// </summary>
        object IViewFor.ViewModel
        {
            get => ViewModel;
            set => ViewModel = (AddCardViewModel) value;
        }
    }
}
