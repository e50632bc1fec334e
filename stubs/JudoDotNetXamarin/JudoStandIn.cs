// Stand-in for the JudoPay gateway behind JudoDotNetXamarin's pages (not served here). Nothing can be paid:
// every card registration or payment is declined, unless a test's own call to ApproveNext approves the next one.
using System;
using System.Threading;
using JudoPayDotNet.Enums;
using JudoPayDotNet.Models;

namespace JudoDotNetXamarin
{
    /// <summary>
    /// Test-only switch. The app never calls it; the default answer is "declined".
    /// </summary>
    public static class JudoStandIn
    {
        /// <summary>
        /// The message of a declined receipt.
        /// </summary>
        public const string DeclinedMessage = "Card declined";

        private static PaymentReceiptModel _approvedNext;

        /// <summary>
        /// The next press of a card page's button (any page, once) answers with this receipt, its
        /// Result set to "Success". Values it leaves empty are filled from the page's settings: Amount,
        /// YourPaymentReference, CreatedAt, CardDetails (from the saved card on a token payment page)
        /// and Consumer.
        /// </summary>
        public static void ApproveNext(PaymentReceiptModel receipt)
        {
            if (receipt == null)
            {
                throw new ArgumentNullException(nameof(receipt));
            }
            Interlocked.Exchange(ref _approvedNext, receipt);
        }

        /// <summary>
        /// Drops an approval not used yet, so the next answer is "declined" again.
        /// </summary>
        public static void Reset()
        {
            Interlocked.Exchange(ref _approvedNext, null);
        }

        /// <summary>
        /// The answer to one button press: the approved receipt when a test set one (used once), otherwise a
        /// declined receipt (Result "Declined", HasError false).
        /// </summary>
        internal static IResult<ITransactionResult> Answer(Judo judo, TokenPaymentDefaultsViewModel card)
        {
            var receipt = Interlocked.Exchange(ref _approvedNext, null);
            if (receipt == null)
            {
                return new Result<ITransactionResult>(new PaymentReceiptModel
                {
                    Result = "Declined",
                    Message = DeclinedMessage,
                    Amount = judo.Amount,
                    YourPaymentReference = judo.PaymentReference,
                    CreatedAt = DateTimeOffset.Now
                });
            }

            receipt.Result = "Success";
            if (receipt.Amount == 0)
            {
                receipt.Amount = judo.Amount;
            }
            receipt.YourPaymentReference ??= judo.PaymentReference;
            if (receipt.CreatedAt == default)
            {
                receipt.CreatedAt = DateTimeOffset.Now;
            }
            receipt.CardDetails ??= new CardDetailsModel
            {
                CardLastfour = card?.LastFour,
                EndDate = card?.Expiry,
                CardToken = card?.CardToken,
                CardType = card?.CardNetwork ?? CardNetwork.Unknown
            };
            receipt.Consumer ??= new ConsumerModel
            {
                ConsumerToken = card?.ConsumerToken,
                YourConsumerReference = judo.ConsumerReference
            };
            return new Result<ITransactionResult>(receipt);
        }
    }
}
