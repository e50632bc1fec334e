// Stand-in for JudoPayDotNet.Models (JudoPay .NET SDK, not served here): only the members RENBEMEX reads.
using System;
using JudoPayDotNet.Enums;

namespace JudoPayDotNet.Models
{
    /// <summary>
    /// Outcome of a call: a response, or an error when no response could be had.
    /// </summary>
    public interface IResult<T>
    {
        T Response { get; }

        bool HasError { get; }

        ModelError Error { get; }
    }

    public class Result<T> : IResult<T>
    {
        public Result(T response, ModelError error = null)
        {
            Response = response;
            Error = error;
        }

        public T Response { get; }

        public bool HasError => Error != null;

        public ModelError Error { get; }
    }

    public class ModelError
    {
        public string Message { get; set; }
    }

    /// <summary>
    /// A transaction's outcome: Result is "Success" for an approved one ("Declined" otherwise).
    /// </summary>
    public interface ITransactionResult
    {
        string Result { get; }

        string Message { get; }
    }

    public class PaymentReceiptModel : ITransactionResult
    {
        public long ReceiptId { get; set; }

        public string YourPaymentReference { get; set; }

        public DateTimeOffset CreatedAt { get; set; }

        public string Result { get; set; }

        public string Message { get; set; }

        public decimal Amount { get; set; }

        public CardDetailsModel CardDetails { get; set; }

        public ConsumerModel Consumer { get; set; }
    }

    public class CardDetailsModel
    {
        public string CardLastfour { get; set; }

        /// <summary>
        /// Expiry as printed on the card, e.g. "12/25".
        /// </summary>
        public string EndDate { get; set; }

        public string CardToken { get; set; }

        public CardNetwork CardType { get; set; }
    }

    public class ConsumerModel
    {
        public string ConsumerToken { get; set; }

        public string YourConsumerReference { get; set; }
    }
}
