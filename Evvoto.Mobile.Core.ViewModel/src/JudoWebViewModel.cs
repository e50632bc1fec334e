/*
 * Turns the JSON messages a payment web page posts back into app actions. PaymentResponse reads
 * the operationType and status from each message. A successful PAYMENT stores the returned card,
 * and a successful PAYMENT_AS_HOP passes a pay result to the basket or e-voucher service. Any
 * other success is treated as a top-up result. Errors are reported and shown in an alert.
 * IsEvoucher is shared state set from outside that picks which services get the result, and most
 * finished paths post a back navigation to the main thread and clear Loading after it.
 * CardRegistered and TopUpPaymentSuccess are wired so that each successful run also invokes
 * NavigateBack.
 */
using System;
using Newtonsoft.Json;
using ReactiveUI;
using System.Reactive.Linq;
using System.Reactive.Disposables;
using System.Reactive.Subjects;
using System.Reactive.Threading.Tasks;
using System.Linq;
using Evvoto.Mobile.Core.Interfaces;
using Splat;
using Newtonsoft.Json.Linq;
using Evvoto.Mobile.Core.Models;
using System.Text;
using Evvoto.Mobile.Core.Interactions;
using Evvoto.Mobile.Core.Enums;
using Evvoto.Mobile.Core.Models.Api;
using ReactiveUI.Fody.Helpers;
using Xamarin.Forms;

namespace Evvoto.Mobile.Core.ViewModel
{
    /// <summary>
    /// View model behind the payment web page; its commands react to what the page reports and then
    /// leave the page.
    /// </summary>
    public class JudoWebViewModel : BaseUserViewModel, IViewModel
    {
        /// <summary>
        /// Collaborators are fixed at construction, either injected or resolved from the Splat
        /// locator, and are used by the command bodies below.
        /// </summary>
        private readonly IJudoService _judoService;
        private readonly IPaymentEvoucherService _paymentEvoucherService;
        private readonly IPaymentService _paymentService;
        private readonly IUserTopUpService _userTopUpService;
        private readonly IBasketService _basketService;
        private readonly IEvoucherService _evoucherService;
        private readonly IAppCenterService _appCenterService;

        /// <summary>
        /// Alert text used when an error response carries a detail with code 3209; confirming it
        /// removes the default saved card before going back.
        /// </summary>
        private const string LegacyCardError = "Your saved card needs updating - please select OK to re-register your card";

        [Reactive] public string Error { get; set; }
        /// <summary>
        /// Card that CardRegistered stores; it must be set before that command runs, because the
        /// command reads it at execution time.
        /// </summary>
        [Reactive] public ApiUserCreditCard RegisteredCard { get; set; }
        /// <summary>
        /// Stays null in the code shown; it is set to null in the constructor and not assigned
        /// again here.
        /// </summary>
        [Reactive] public ApiOrderPayResult Payment { get; set; }
        /// <summary>
        /// Result that TopUpPaymentSuccess hands to the top-up service; PaymentResponse builds its
        /// own top-up result instead of using this.
        /// </summary>
        [Reactive] public ApiOrderPayResult TopUpPayment { get; set; }
        /// <summary>
        /// Routes results: true sends cards to the e-voucher payment service and pay results to the
        /// e-voucher service; false sends them to the payment and basket services.
        /// </summary>
        [Reactive] public bool IsEvoucher { get; set; }
        [Reactive] public string Source { get; set; }
        /// <summary>
        /// Cleared as soon as a response arrives, so the page reports back navigation as
        /// unavailable while a response is being handled.
        /// </summary>
        [Reactive] public bool CanBack { get; set; }
        /// <summary>
        /// Set true when a response arrives and set false again only after a scheduled back
        /// navigation completes.
        /// </summary>
        [Reactive] public bool Loading { get; set; }
        public ReactiveCommand<System.Reactive.Unit, System.Reactive.Unit> CardRegistered { get; }
        public ReactiveCommand<System.Reactive.Unit, System.Reactive.Unit> NavigateBack { get; }
        public ReactiveCommand<System.Reactive.Unit, System.Reactive.Unit> TopUpPaymentSuccess { get; }
        public ReactiveCommand<object, System.Reactive.Unit> PaymentResponse { get; }
        [Reactive] public string Url { get; set; }

        /// <summary>
        /// Display names for the numeric card type in a successful PAYMENT response, looked up by
        /// array index.
        /// </summary>
        public static class CardTypes
        {
            /// <summary>
            /// Index order matters: the index is the code, so 0 gives "Unknown" and 1 gives "Visa".
            /// Inserting or reordering entries changes the name every code maps to.
            /// </summary>
            public static string[] CardType = {
                                   "Unknown",
                                   "Visa",
                                   "Mastercard",
                                   "Visa Electron",
                                   "Switch",
                                   "Solo",
                                   "Laser",
                                   "China Union Pay",
                                   "Amex",
                                   "JCB",
                                   "Maestro",
                                   "Visa Debit",
                                   "Mastercard Debit",
                                   "Visa Purchasing",
                                   "Discover",
                                   "Carnet",
                                   "Carte Bancaire",
                                   "Diners Club",
                                   "ELO",
                                   "Farmers cards",
                                   "Soriana",
                                   "Private Label Card",
                                   "Q Card",
                                   "Style",
                                   "True Rewards",
                                   "UATP",
                                   "Bankard",
                                   "Banamex costco"
                               };
        }

        /// <summary>
        /// Every dependency is optional so callers or tests can inject fakes; any argument left
        /// null falls back to the locator.
        /// </summary>
        public JudoWebViewModel(IJudoService judoService            = null,
                                IPaymentEvoucherService paymentEvoucherService = null,
                                IPaymentService paymentService         = null,
                                IUserTopUpService userTopUpService     = null,
                                IBasketService basketService           = null,
                                IEvoucherService evoucherService       = null,
                                INavigationService navigationService   = null,
                                IAppCenterService appCenterService     = null) : base(null, null)
        {
            // Resolution happens once here, so services registered with the locator after
            // construction are not picked up.
            _judoService           = judoService ?? Locator.Current.GetService<IJudoService>();
            _paymentEvoucherService = paymentEvoucherService ?? Locator.Current.GetService<IPaymentEvoucherService>();
            _paymentService        = paymentService ?? Locator.Current.GetService<IPaymentService>();
            _userTopUpService      = userTopUpService ?? Locator.Current.GetService<IUserTopUpService>();
            _basketService         = basketService ?? Locator.Current.GetService<IBasketService>();
            _evoucherService       = evoucherService ?? Locator.Current.GetService<IEvoucherService>();
            _appCenterService      = appCenterService ?? Locator.Current.GetService<IAppCenterService>();

            CardRegistered = null;
            TopUpPayment   = null;
            Payment        = null;

            // Schedules the pop on the main thread and returns right away, so the command finishes
            // before navigation does. Loading is cleared only once Navigator.Back completes.
            NavigateBack = ReactiveCommand.Create(() =>
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await Navigator.Back();
                    Loading = false;
                });
            });

            // Stores RegisteredCard through the service that matches IsEvoucher and awaits that
            // call, so the command completes only after Add finishes.
            CardRegistered = ReactiveCommand.CreateFromTask(() =>
            {
                if (IsEvoucher)
                {
                    return _paymentEvoucherService.Add(RegisteredCard);
                }

                return _paymentService.Add(RegisteredCard);
            });

            // Each value CardRegistered produces, meaning each successful Add, triggers
            // NavigateBack. A failed Add produces no value, so the page does not close.
            CardRegistered.InvokeCommand(NavigateBack).DisposeWith(Disposables);

            // Publishes TopUpPayment to the top-up service and then publishes null, in that order.
            TopUpPaymentSuccess = ReactiveCommand.Create(() =>
           {
               _userTopUpService.SetResult(TopUpPayment);
               _userTopUpService.SetResult(null);
           });

            // Chains a back navigation after every successful TopUpPaymentSuccess run, as for
            // CardRegistered.
            TopUpPaymentSuccess.InvokeCommand(NavigateBack).DisposeWith(Disposables);

            // The parameter's ToString() must yield the raw JSON text. It is parsed once as the
            // generic shape for routing and again as the specific success or error shape.
            PaymentResponse = ReactiveCommand.CreateFromTask<object, System.Reactive.Unit>(async (response) =>
            {
                // UI-bound flags change on the main thread. This is posted and not awaited, so
                // parsing below may begin before they are applied.
                Device.BeginInvokeOnMainThread(() =>
                {
                    Loading = true;
                    CanBack = false;
                });

                // Only operationType and status are read from this object. They decide which of
                // the six success and error paths runs.
                var generic = JsonConvert.DeserializeObject<PaymentGenericResponse>(response.ToString());
                
                // Compares against the enum member's name, so the page must send exactly "PAYMENT"
                // or "PAYMENT_AS_HOP". Any other value falls to the final top-up branch.
                if(generic.operationType == OperationType.PAYMENT.ToString())
                {
                    // Only status 200 counts as success; every other status takes the error path.
                    if (generic.status.Equals(200))
                    {   
                        var obj = JsonConvert.DeserializeObject<PaymentSuccessResponse>(response.ToString());

                        try
                        {
                            // The expiry caching below is best effort. Any exception in it is
                            // reported and the card is still registered afterwards.
                            var _cacheService = Locator.Current.GetService<ICacheService>();

                            // Keeps only the digits of endDate. For example, "12/25" becomes
                            // "1225", giving month 12 and year 25. Any other digit count, such as
                            // "12/2025" yielding six digits, caches nothing.
                            if (!string.IsNullOrEmpty(obj.cardDetails.endDate))
                            {
                                var chars = obj.cardDetails.endDate.ToCharArray();
                                var stringBuilder = new StringBuilder();
                                foreach (var c in chars)
                                {
                                    if (char.IsDigit(c))
                                    {
                                        stringBuilder.Append(c);
                                    }
                                }

                                if (stringBuilder.Length == 4)
                                {
                                    int month = int.Parse(stringBuilder.ToString().Substring(0, 2));
                                    int year = int.Parse(stringBuilder.ToString().Substring(2, 2));

                                    var cardToSave = new ExpirationDate(month, year);

                                    // Expiry is cached as JSON under a key built from the card
                                    // token, so later lookups need the same token.
                                    _cacheService.Set(
                                                      CacheKeys.CardExpiration(obj.cardDetails.cardToken),
                                                      JsonConvert.SerializeObject(cardToSave)
                                                     );
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            // Resolves the report service again rather than using the
                            // _appCenterService field.
                            Locator.Current.GetService<IAppCenterService>().GenerateReport(e);
                        }

                        // Maps the numeric card type through the CardTypes table. For example, a
                        // value of 8 yields "Amex".
                        var cardType = CardTypes.CardType[obj.cardDetails.cardType];

                        // Builds the card record from the receipt, copying the token, last four
                        // digits and consumer details. The cardId is fixed at -1.
                        var registeredCard = new ApiUserCreditCard
                        {
                            cardId           = -1,
                            cardToken        = obj.cardDetails.cardToken,
                            lastDigits       = obj.cardDetails.cardLastfour,
                            cardType         = cardType,
                            consumerReference = obj.consumer.yourConsumerReference,
                            consumerToken     = obj.consumer.consumerToken,
                            paymentReference = obj.yourPaymentReference,
                            amount           = obj.amount,
                            receiptId        = obj.receiptId
                        };

                        // Both branches store the card, navigate back and clear Loading on the
                        // main thread. They differ only in the service that receives the card.
                        if (IsEvoucher)
                        {
                            Device.BeginInvokeOnMainThread(async () =>
                            {
                                await _paymentEvoucherService.Add(registeredCard);

                                await Navigator.Back();

                                Loading = false;
                            });
                        }
                        else
                        {
                            Device.BeginInvokeOnMainThread(async () =>
                            {
                                await _paymentService.Add(registeredCard);

                                await Navigator.Back();

                                Loading = false;
                            });
                        }
                    }
                    else
                    {
                        // The message prefers the nested details as "code: message", for example
                        // code 7 with message "Declined" gives "7: Declined". It falls back to the
                        // top-level message when the nested details are absent.
                        var error = JsonConvert.DeserializeObject<PaymentErrorResponse>(response.ToString());

                        var message = error.judoDetails != null
                                        ? $"{error.judoDetails.code}: {error.judoDetails.message}"
                                        : error.message;

                        // Each failed response is logged at Critical severity before the user sees
                        // it.
                        _appCenterService.GenerateReport(new AppCenterLogModel(Severity.Critical, $"JUDO ERROR: {message}"));

                        var handle = new InteractionConfiguration
                        {
                            InteractionType = InteractionType.CONFIRMATION,
                            Title           = Strings["Alert.WarningTitle"],
                            Cancel          = Strings["Alert.OkText"],
                            Message         = message
                        };

                        // Waits for the user to dismiss the alert. Only a true result navigates
                        // back; otherwise the page stays open and Loading keeps the value set on
                        // arrival.
                        var alertResult = await UserInteraction.SafeHandle(handle).ToTask();

                        if (alertResult)
                        {
                            Device.BeginInvokeOnMainThread(async () =>
                            {
                                await Navigator.Back();
                                Loading = false;
                            });
                        }
                    }
                }
                else if(generic.operationType == OperationType.PAYMENT_AS_HOP.ToString())
                {
                    if (generic.status.Equals(200))
                    {
                        var payResult = JsonConvert.DeserializeObject<PaymentSuccessResponse>(response.ToString());

                        // Normalises the receipt: createdAt uses the "o" round-trip ISO 8601
                        // format, result is lowercased, the receipt id becomes a string and a null
                        // reference becomes "".
                        var payment = new ApiOrderPayResult
                        {
                            amount           = payResult.amount,
                            date             = payResult.createdAt.ToString("o"),
                            reason           = payResult.message,
                            result           = payResult.result.ToLower(),
                            transactionId    = payResult.receiptId.ToString(),
                            paymentReference = payResult.yourPaymentReference ?? ""
                        };

                        // The service choice follows IsEvoucher. SetPayResult runs on the main
                        // thread before the page is popped.
                        if (IsEvoucher)
                        {
                            Device.BeginInvokeOnMainThread(async () =>
                            {
                                _evoucherService.SetPayResult(payment);

                                await Navigator.Back();

                                Loading = false;
                            });
                        }
                        else
                        {
                            Device.BeginInvokeOnMainThread(async () =>
                            {
                                _basketService.SetPayResult(payment);

                                await Navigator.Back();

                                Loading = false;
                            });
                        }
                    }
                    else
                    {
                        var error = JsonConvert.DeserializeObject<PaymentErrorResponse>(response.ToString());

                        // Each link is null-checked before Any, so responses without nested
                        // details fall to the generic error alert.
                        if (error.judoDetails != null && error.judoDetails.details != null && error.judoDetails.details.Any(x => x.code == 3209))
                        {
                            var alert = new InteractionConfiguration()
                            {
                                InteractionType = InteractionType.CONFIRMATION,
                                Title = Strings["Alert.WarningTitle"],
                                Cancel = Strings["Alert.OkText"],
                                Message = LegacyCardError
                            };

                            // On confirmation the default card is fetched and removed through the
                            // payment service before navigating back.
                            var alertResult = await UserInteraction.SafeHandle(alert).ToTask();

                            if (alertResult)
                            {
                                var selectedCard = await _paymentService.GetDefault();

                                await _paymentService.Remove(selectedCard);

                                Device.BeginInvokeOnMainThread(async () =>
                                {
                                    await Navigator.Back();
                                    Loading = false;
                                });
                            }
                        }
                        else
                        {
                            var message = error.judoDetails != null
                                            ? $"{error.judoDetails.code}: {error.judoDetails.message}"
                                            : error.message;

                            _appCenterService.GenerateReport(new AppCenterLogModel(Severity.Critical, $"JUDO ERROR: {message}"));

                            var handle = new InteractionConfiguration
                            {
                                InteractionType = InteractionType.CONFIRMATION,
                                Title           = Strings["Alert.WarningTitle"],
                                Cancel          = Strings["Alert.OkText"],
                                Message         = message
                            };

                            var alertResult = await UserInteraction.SafeHandle(handle).ToTask();

                            if (alertResult)
                            {
                                Device.BeginInvokeOnMainThread(async () =>
                                {
                                    await Navigator.Back();
                                    Loading = false;
                                });
                            }
                        }
                    }
                }
                else
                {
                    if (generic.status.Equals(200))
                    {
                        // Builds the top-up result with the same field mapping as the pay-result
                        // branch.
                        var topUpResult = JsonConvert.DeserializeObject<PaymentSuccessResponse>(response.ToString());

                        var topUpPayment = new ApiOrderPayResult
                        {
                            amount           = topUpResult.amount,
                            date             = topUpResult.createdAt.ToString("o"),
                            reason           = topUpResult.message,
                            result           = topUpResult.result.ToLower(),
                            transactionId    = topUpResult.receiptId.ToString(),
                            paymentReference = topUpResult.yourPaymentReference ?? ""
                        };

                        // The top-up service gets the result on the main thread before the page is
                        // popped.
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            _userTopUpService.SetResult(topUpPayment);

                            await Navigator.Back();

                            Loading = false;
                        });
                    }
                    else
                    {
                        var error = JsonConvert.DeserializeObject<PaymentErrorResponse>(response.ToString());

                        // Same code 3209 handling as the pay-result branch, including removal of
                        // the default card after confirmation.
                        if (error.judoDetails != null && error.judoDetails.details != null && error.judoDetails.details.Any(x => x.code == 3209))
                        {
                            var alert = new InteractionConfiguration()
                            {
                                InteractionType = InteractionType.CONFIRMATION,
                                Title = Strings["Alert.WarningTitle"],
                                Cancel = Strings["Alert.OkText"],
                                Message = LegacyCardError
                            };

                            var alertResult = await UserInteraction.SafeHandle(alert).ToTask();

                            if (alertResult)
                            {
                                var selectedCard = await _paymentService.GetDefault();

                                await _paymentService.Remove(selectedCard);

                                Device.BeginInvokeOnMainThread(async () =>
                                {
                                    await Navigator.Back();
                                    Loading = false;
                                });
                            }
                        }
                        else
                        {
                            // Formats, reports and shows the error the same way as the other error
                            // paths.
                            var message = error.judoDetails != null
                                            ? $"{error.judoDetails.code}: {error.judoDetails.message}"
                                            : error.message;

                            _appCenterService.GenerateReport(new AppCenterLogModel(Severity.Critical, $"JUDO ERROR: {message}"));

                            var handle = new InteractionConfiguration
                            {
                                InteractionType = InteractionType.CONFIRMATION,
                                Title           = Strings["Alert.WarningTitle"],
                                Cancel          = Strings["Alert.OkText"],
                                Message         = message
                            };

                            var alertResult = await UserInteraction.SafeHandle(handle).ToTask();

                            if (alertResult)
                            {
                                Device.BeginInvokeOnMainThread(async () =>
                                {
                                    await Navigator.Back();
                                    Loading = false;
                                });
                            }
                        }
                    }
                }

                // Returns once work is scheduled. Navigations posted to the main thread may still
                // be pending when the command completes.
                return System.Reactive.Unit.Default;
            });

            // Passes the commands to the base class's CommandExceptionHandler.
            CommandExceptionHandler(CardRegistered, NavigateBack, TopUpPaymentSuccess);
            CommandExceptionHandler(PaymentResponse);
        }

        /// <summary>
        /// Caches a receipt's card expiry only when nothing is cached yet for its token. The
        /// parsing rule is the same as in PaymentResponse: exactly four digits become month and
        /// two-digit year.
        /// </summary>
        void CheckExpiration(PaymentSuccessResponse receipt)
        {
            var _cacheService = Locator.Current.GetService<ICacheService>();

            try
            {
                // A null Get result means no expiry is cached for this token. An existing entry is
                // left untouched.
                if (_cacheService.Get<ExpirationDate>(CacheKeys.CardExpiration(receipt.cardDetails.cardToken)) == null)
                {
                    if (!string.IsNullOrEmpty(receipt.cardDetails.endDate))
                    {
                        var chars = receipt.cardDetails.endDate.ToCharArray();
                        var stringBuilder = new StringBuilder();
                        foreach (var c in chars)
                        {
                            if (char.IsDigit(c))
                            {
                                stringBuilder.Append(c);
                            }
                        }

                        if (stringBuilder.Length == 4)
                        {
                            int month = int.Parse(stringBuilder.ToString().Substring(0, 2));
                            int year = int.Parse(stringBuilder.ToString().Substring(2, 2));

                            var cardToSave = new ExpirationDate(month, year);

                            _cacheService.Set(
                                              CacheKeys.CardExpiration(receipt.cardDetails.cardToken),
                                              JsonConvert.SerializeObject(cardToSave)
                                             );
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // On any failure the key for this token is deleted before the exception is
                // reported, so no entry from a failed attempt is left behind.
                _cacheService.Delete(CacheKeys.CardExpiration(receipt.cardDetails.cardToken));

                Locator.Current.GetService<IAppCenterService>().GenerateReport(e);
            }
        }
    }
}
