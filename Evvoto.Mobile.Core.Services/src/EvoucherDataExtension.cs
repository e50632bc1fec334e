/*
 * Converts evoucher records between shapes: an API evoucher becomes a database item, and an
 * admin-detailed scan result becomes evoucher data whose ticket count comes from the card amount
 * and unit price.
 */
using System;
using Evvoto.Mobile.Core.Models;
using Evvoto.Mobile.Core.Models.Api;

namespace Evvoto.Mobile.Core.Services
{
    public static class EvoucherDataExtension
    {
        public static EvoucherItem ToDatabase(this EvoucherData evoucher)
        {
            return new EvoucherItem
            {
                Id = evoucher.Id,
                UserId = evoucher.UserId,
                UnitPrice = evoucher.UnitPrice,
                CreatedAt = evoucher.CreatedAt.DateTime,
                UserCardId = evoucher.UserCardId,
                VoucherId = evoucher.VoucherId,
                TicketsRemaining = evoucher.TicketsRemaining,
                BalanceUpdated = false,
                TransactionId = evoucher.TransactionId,
            };
        }

        public static EvoucherData ToScannedEvoucher(this ApiEvoucherAdminDetailed evoucher)
        {
            decimal amount = evoucher.cardDetails.amount;
            decimal? unitPrice = evoucher.evoucher.unitPrice;
            return new EvoucherData
            {
                ChannelId = -1,
                CreatedAt = DateTimeOffset.UtcNow,
                UnitPrice = evoucher.evoucher.unitPrice.Value,
                UserCardId = evoucher.cardDetails.cardId,
                VoucherId = evoucher.evoucher.voucherId,
                TicketsRemaining = (int) (amount / unitPrice)
            };
        }
    }
}
