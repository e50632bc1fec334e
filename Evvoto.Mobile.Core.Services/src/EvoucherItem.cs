/*
 * Local record of one redeemed voucher: user and card it was drawn from, unit price to remove,
 * timestamps and settlement state. BalanceUpdated becomes true once the remote balance is reduced,
 * and AttemptErrorMessage holds the remote error from a failed attempt.
 */
using System;
using Newtonsoft.Json;
using SQLite;

namespace Evvoto.Mobile.Core.Services
{
    public class EvoucherItem
    {
        [PrimaryKey]
        public string Id { get; set; }

        [Indexed]
        public int UserId { get; set; }

        public decimal UnitPrice { get; set; }

        public DateTime CreatedAt { get; set; }

        public DateTime UpdatedAt { get; set; }

        [Indexed]
        public int UserCardId { get; set; }

        [Indexed]
        public int VoucherId { get; set; }

        public int TicketsRemaining { get; set; }

        [Indexed]
        public bool BalanceUpdated { get; set; }

        public string AttemptErrorMessage { get; set; }

        [Indexed]
        public string TransactionId { get; set; }
    }
}
