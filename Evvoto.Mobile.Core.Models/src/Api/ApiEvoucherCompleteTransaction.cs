/*
 * Wraps a single transaction reference, the only value this type carries.
 */
namespace Evvoto.Mobile.Core.Models.Api
{
    public class ApiEvoucherCompleteTransaction
    {
        public string transactionRef { get; set; }
    }
}
