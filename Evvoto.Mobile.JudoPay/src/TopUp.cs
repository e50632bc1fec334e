/*
 * Top-up page built on the same card-token payment form, bound to TopUpViewModel. Like the payment
 * page, it styles the Shell, answers view-model interactions while active and handles the
 * transaction result, but it hands a successful result to IUserTopUpService instead of the view
 * model. It also locks the back button: the constructor finds the form's ActivityIndicator, and
 * once its size changes canGoBack is cleared and the navigation back button hidden. Error results
 * set canGoBack again, and OnBackButtonPressed consumes the press while it is false.
 */
using System;
using System.Linq;
using System.Reactive.Disposables;
using System.Text;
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

public class TopUp : TokenPaymentPage, IViewFor<TopUpViewModel>
{
    public static readonly BindableProperty ViewModelProperty = BindableProperty.Create(
        "ViewModel", typeof(TopUpViewModel), typeof(IViewFor<TopUpViewModel>), null, BindingMode.TwoWay, null,
        OnViewModelChanged);

    /// <summary>
    /// True lets the hardware back button act; cleared when the activity indicator resizes and
    /// restored on any error result.
    /// </summary>
    private bool canGoBack = true;
    /// <summary>
    /// Last ActivityIndicator found by the constructor's search; null if none exists.
    /// </summary>
    private ActivityIndicator indicator;

    public TopUp(Judo judo, TokenPaymentDefaultsViewModel model) : base(judo, model)
    {
        var theme = Locator.Current.GetService<IJudoTheming>();
        Shell.SetTabBarIsVisible(this, false);
        Shell.SetNavBarIsVisible(this, true);
        Shell.SetBackgroundColor(this, theme.AddCardNavbarColor);
        Shell.SetTitleColor(this, theme.AddCardNavbarTitleColor);
        this.WhenActivated(d =>
        {
            // Registered per activation and disposed with d; Alert and unknown types resolve to
            // true, and YesNo to the user's choice with translated labels.
            ViewModel.UserInteraction.RegisterHandler(async interaction =>
            {
                switch (interaction.Input.InteractionType)
                {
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
        // Searches exactly three levels below Content's logical children; indicators at any other
        // depth are not hooked. Content must already be set by the base constructor when this
        // runs.
        foreach (var logicalChild in Content.LogicalChildren)
        {
            if (logicalChild.LogicalChildren.Any())
            {
                foreach (var logicalChild1 in logicalChild.LogicalChildren)
                {
                    if (logicalChild1.LogicalChildren.Any())
                    {
                        foreach (var logicalChild2 in logicalChild1.LogicalChildren)
                        {
                            if (logicalChild2 is ActivityIndicator)
                            {
                                indicator = logicalChild2 as ActivityIndicator;
                                // Every indicator found gets both handlers, even though the field
                                // keeps only the last one.
                                indicator.PropertyChanged += IndicatorOnPropertyChanged;
                                indicator.SizeChanged += IndicatorOnSizeChanged;
                            }
                        }
                    }
                }
            }
        }
    }

    private void IndicatorOnSizeChanged(object sender, EventArgs e)
    {
        // From the first size change on, back navigation stays blocked until an error result sets
        // canGoBack again.
        canGoBack = false;
        NavigationPage.SetHasBackButton(this, false);
    }

    private void IndicatorOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        if (e.PropertyName.Equals("Y"))
        {
            var y = indicator.Y;
        }
    }

    private void ResultHandlerResult(object sender, IResult<ITransactionResult> e)
    {
        // Each failure branch restores canGoBack so the user can leave the page after the error is
        // shown.
        if (e.Response == null && e.HasError)
        {
            ViewModel.Error = e.Error.Message;
            canGoBack = true;

            return;
        }

        // Exact, case-sensitive comparison; any other value is shown as the error through the
        // response message.
        if (!e.Response.Result.Equals("Success"))
        {
            ViewModel.Error = e.Response.Message;
            canGoBack = true;
            return;
        }

        var receipt = e.Response as PaymentReceiptModel;

        if (receipt == null)
        {
            ViewModel.Error = "Error";
            canGoBack = true;
            return;
        }

        // If the view model already holds a result, this receipt is ignored: no caching, no
        // service update and no navigation.
        if (ViewModel.Result != null)
        {
            return;
        }

        // Built as in the payment page, except that a null payment reference stays null here.
        var ret = new ApiOrderPayResult
        {
            amount = receipt.Amount,
            date = receipt.CreatedAt.ToString("o"),
            reason = receipt.Message,
            result = receipt.Result.ToLower(),
            transactionId = receipt.ReceiptId.ToString(),
            paymentReference = receipt.YourPaymentReference
        };

        // Runs before navigation, so the expiry is cached while the receipt is at hand.
        CheckExpiration(receipt);


        // The result is handed to the service, then the service's value is reset to null, and only
        // after that is the page popped.
        Locator.Current.GetService<IUserTopUpService>().SetResult(ret);
        Locator.Current.GetService<IUserTopUpService>().SetResult(null);
        Locator.Current.GetService<INavigationService>().Back(false);
    }

    /// <summary>
    /// Caches the card's expiry keyed by card token when nothing is cached and EndDate is
    /// non-empty; only digits are kept, so "03-27" gives month 3 and year 27, and anything other
    /// than four digits stores nothing.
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
                var chars = receipt.CardDetails.EndDate.ToCharArray();

                var result = new StringBuilder();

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
            // On any failure the cached entry for the token is removed and the exception reported.
            cacheService.Delete(CacheKeys.CardExpiration(receipt.CardDetails.CardToken));

            Locator.Current.GetService<IAppCenterService>().GenerateReport(e);
        }
    }

    protected override bool OnBackButtonPressed()
    {
        // Returning true marks the press as handled, so the system back action is suppressed while
        // canGoBack is false.
        return !canGoBack;
    }

    public TopUpViewModel ViewModel
    {
        get => (TopUpViewModel)GetValue(ViewModelProperty);
        set => SetValue(ViewModelProperty, value);
    }

    protected override void OnBindingContextChanged()
    {
        base.OnBindingContextChanged();
        // Anything other than a TopUpViewModel leaves ViewModel null.
        ViewModel = BindingContext as TopUpViewModel;
    }

    static void OnViewModelChanged(BindableObject bindableObject, object oldValue, object newValue)
    {
        // Copies the new view model into BindingContext, pairing with OnBindingContextChanged to
        // keep both in step.
        bindableObject.BindingContext = newValue;
    }

    object IViewFor.ViewModel
    {
        get => ViewModel;
        // The cast throws for a value of any other type.
        set => ViewModel = (TopUpViewModel)value;
    }
}
