/*
 * Body completing an e-voucher purchase: the transactionRef also found on ApiEvoucherNew, plus
 * payment ids, gateway, method, decimal amount, result, reason, card digits, card type and payer.
 * The ApiEvoucherNew amount is float; this one is decimal.
 */
namespace Evvoto.Chupacabra.Models.Request
{
    public class PostEvoucherCompleteTransaction
    {
            public string transactionRef { get; set; }

            public string paymentId { get; set; }

            public string transactionPaymentRef { get; set; }

            public string merchantId { get; set; }

            public string paymentGateway { get; set; }

            public string paymentMethod { get; set; }

            public decimal amount { get; set; }

            public string result { get; set; }

            public string reason { get; set; }

            public string lastDigits { get; set; }

            public string cardType { get; set; }

            public string paidBy { get; set; }
    }
}
