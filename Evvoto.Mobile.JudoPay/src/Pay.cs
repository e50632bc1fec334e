/*
 * Payment page that hosts the card-token payment form from its base class and turns the gateway's
 * transaction result into an ApiOrderPayResult on PayViewModel. The constructor styles the Shell
 * chrome, registers a dialog handler for the view model's interactions while the page is active,
 * and subscribes to ResultHandler. On a successful receipt the result is stored, the card's expiry
 * is cached under the card token if not already cached, and the page navigates back; failures only
 * set ViewModel.Error. ViewModel and BindingContext are kept in step through the bindable property
 * callback and OnBindingContextChanged.
 */
using System;
using System.Reactive.Disposables;
using Evvoto.Mobile.Core;
using Evvoto.Mobile.Core.Interfaces;
using Evvoto.Mobile.Core.Models.Api;
using Evvoto.Mobile.Core.ViewModel.Payments;
using Evvoto.Mobile.JudoPay;
using I18NPortable;
using JudoDotNetXamarin;
using JudoPayDotNet.Models;
using Newtonsoft.Json;
using ReactiveUI;
using Splat;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Locator = Splat.Locator;

namespace Evvoto.Mobile.JudoPay;

public class Pay : TokenPaymentPage, IViewFor<PayViewModel>
{
    public static readonly BindableProperty ViewModelProperty = BindableProperty.Create(
        "ViewModel", typeof(PayViewModel), typeof(IViewFor<PayViewModel>), null, BindingMode.TwoWay, null,
        OnViewModelChanged);

    public Pay(Judo judo, TokenPaymentDefaultsViewModel model) : base(judo, model)
    {
        var theme = Locator.Current.GetService<IJudoTheming>();
        Shell.SetTabBarIsVisible(this, false);
        Shell.SetNavBarIsVisible(this, true);
        Shell.SetBackgroundColor(this, theme.AddCardNavbarColor);
        Shell.SetTitleColor(this, theme.AddCardNavbarTitleColor);
        // The handler is registered on each activation and disposed with d on deactivation, so one
        // registration is live while the page is shown.
        this.WhenActivated(d =>
        {
            ViewModel.UserInteraction.RegisterHandler(async interaction =>
            {
                switch (interaction.Input.InteractionType)
                {
                    // An Alert reports true once dismissed, YesNo returns the user's choice with
                    // translated button labels, and any other type resolves to true without
                    // showing anything.
                    case Core.Interactions.InteractionType.Alert:
                        await DisplayAlert(interaction.Input.Title,
                            interaction.Input.Message,
                            interaction.Input.Cancel);
                        interaction.SetOutput(true);
                        break;
                    case Core.Interactions.InteractionType.YesNo:
                        var response = await DisplayAlert(interaction.Input.Title,
                            interaction.Input.Message,
                            "Alert.RegisterText".Translate(),
                            "Alert.CancelText".Translate());
                        interaction.SetOutput(response);
                        break;
                    default:
                        interaction.SetOutput(true);
                        break;
                }
            }).DisposeWith(d);
        });
        ResultHandler += ResultHandlerResult;
    }

    private void ResultHandlerResult(object sender, IResult<ITransactionResult> e)
    {
        // Checks run in order: transport error, a result other than an exact, case-sensitive
        // "Success", then a response that is not a payment receipt; each sets Error and stops.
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

        var receipt = e.Response as PaymentReceiptModel;

        if (receipt == null)
        {
            ViewModel.Error = "Error";
            return;
        }

        // The result is lowercased, e.g. "Success" becomes "success"; the date uses the round-trip
        // "o" format, and a missing payment reference becomes an empty string.
        ViewModel.Result = new ApiOrderPayResult
        {
            amount = receipt.Amount,
            date = receipt.CreatedAt.ToString("o"),
            reason = receipt.Message,
            result = receipt.Result.ToLower(),
            transactionId = receipt.ReceiptId.ToString(),
            paymentReference = receipt.YourPaymentReference ?? ""
        };

        // Runs before navigating back, so the expiry is cached while the receipt is still at hand.
        CheckExpiration(receipt);


        Locator.Current.GetService<INavigationService>().Back(false);
    }

    /// <summary>
    /// Caches the card's expiry under a key built from its card token, only when nothing is cached
    /// yet and EndDate is non-empty.
    /// </summary>
    private void CheckExpiration(PaymentReceiptModel receipt)
    {
        var cacheService = Locator.Current.GetService<ICacheService>();

        try
        {
            var cacheExpiration =
                cacheService.Get<ExpirationDate>(CacheKeys.CardExpiration(receipt.CardDetails.CardToken));

            if (cacheExpiration == null && !string.IsNullOrEmpty(receipt.CardDetails.EndDate))
            {
                // Keeps digits only: "12/25" becomes "1225", giving month 12 and year 25; any
                // digit count other than four stores nothing.
                var chars = receipt.CardDetails.EndDate.ToCharArray();

                var result = new System.Text.StringBuilder();

                foreach (var character in chars)
                {
                    if (char.IsDigit(character))
                    {
                        result.Append(character);
                    }
                }

                if (result.Length == 4)
                {
                    var month = int.Parse(result.ToString().Substring(0, 2));
                    var year = int.Parse(result.ToString().Substring(2, 2));
                    var e = new ExpirationDate(month, year);

                    cacheService.Set(CacheKeys.CardExpiration(receipt.CardDetails.CardToken),
                        JsonConvert.SerializeObject(e));
                }
            }
        }
        catch (Exception e)
        {
            // Any failure in lookup, parsing or storing removes the entry for that token and is
            // reported.
            cacheService.Delete(CacheKeys.CardExpiration(receipt.CardDetails.CardToken));

            Locator.Current.GetService<IAppCenterService>().GenerateReport(e);
        }
    }

    public PayViewModel ViewModel
    {
        get => (PayViewModel)GetValue(ViewModelProperty);
        set => SetValue(ViewModelProperty, value);
    }

    protected override void OnBindingContextChanged()
    {
        base.OnBindingContextChanged();
        // A context that is not a PayViewModel yields a null ViewModel.
        ViewModel = BindingContext as PayViewModel;
    }

    static void OnViewModelChanged(BindableObject bindableObject, object oldValue, object newValue)
    {
        // Mirrors the new ViewModel into BindingContext; together with OnBindingContextChanged
        // this keeps the two in step.
        bindableObject.BindingContext = newValue;
    }

    object IViewFor.ViewModel
    {
        get => ViewModel;
        // The cast throws for a value of any other type.
        set => ViewModel = (PayViewModel)value;
    }
}
