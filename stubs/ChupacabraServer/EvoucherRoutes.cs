// Stand-in for the Chupacabra backend: e-vouchers. A user buys one of the e-vouchers on sale: the purchase is made
// pending (POST /newEvoucher), paid with the card payment service (JudoRoutes.cs), then completed with the payment's
// receipt (POST /completeTransaction), which issues the voucher's card: its balance is the price paid, its code is
// e-mailed. Staff list the vouchers (GET /evouchers) and redeem tickets by removing their price from the card's
// balance (POST /cards/{cardId}/removebalance, once for each redemption code).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace ChupacabraServer
{
    public partial class Seed
    {
        public List<EvoucherType> evoucherTypes { get; set; } = new List<EvoucherType>();
        public List<Evoucher> evouchers { get; set; } = new List<Evoucher>();
        public List<BalanceRemoval> balanceRemovals { get; set; } = new List<BalanceRemoval>();
    }

    /// <summary>An e-voucher on sale: a card type whose card holds tickets of unitPrice each, for price.</summary>
    public class EvoucherType
    {
        public int cardTypeId { get; set; }
        public string description { get; set; }
        public string code { get; set; }
        public int cardTypeClassId { get; set; }
        public string cardTypeClassName { get; set; }
        public EvoucherConfiguration configuration { get; set; }
    }

    public class EvoucherConfiguration
    {
        public int cardTypeId { get; set; }
        public string code { get; set; }
        public string description { get; set; }
        public string longDescription { get; set; }
        public int nPeople { get; set; } = 1;
        public decimal price { get; set; }
        public decimal unitPrice { get; set; }
        public int validFor { get; set; }
        public bool isActive { get; set; } = true;
        public int orderSequence { get; set; }
    }

    /// <summary>A purchase: pending until its payment is completed, then paid, with its card.</summary>
    public class Evoucher
    {
        public int voucherId { get; set; }
        public int userId { get; set; }
        public string transactionRef { get; set; }
        public int statusTypeId { get; set; }
        public string statusTypeName { get; set; }
        public int deliveryOptionId { get; set; }
        public decimal amount { get; set; }
        public decimal unitPrice { get; set; }
        public string message { get; set; }
        public List<EvoucherPerson> persons { get; set; } = new List<EvoucherPerson>();
        public int? cardId { get; set; }
        public int cardTypeId { get; set; }
        public int nPeople { get; set; }
        public bool agreedTC { get; set; }
        public long? receiptId { get; set; }
        public DateTime createdAt { get; set; } = DateTime.UtcNow;
        public DateTime updatedAt { get; set; } = DateTime.UtcNow;
    }

    public class EvoucherPerson
    {
        public int addressTypeId { get; set; }
        public string firstName { get; set; }
        public string lastName { get; set; }
        public string email { get; set; }
    }

    /// <summary>A ticket redeemed from a card by a member of staff.</summary>
    public class BalanceRemoval
    {
        public int cardId { get; set; }
        public string code { get; set; }
        public decimal amount { get; set; }
        public string reason { get; set; }
        public int siteId { get; set; }
        public int channelId { get; set; }
        public int byUserId { get; set; }
        public DateTime createdAt { get; set; } = DateTime.UtcNow;
    }

    public class NewEvoucherRequest
    {
        public int cardTypeId { get; set; }
        public int deliveryOptionId { get; set; }
        public string message { get; set; }
        public int nPeople { get; set; }
        public decimal amount { get; set; }
        public List<EvoucherPerson> persons { get; set; }
        public bool agreedTC { get; set; }
    }

    public class CompleteTransactionRequest
    {
        public string transactionRef { get; set; }
        public string paymentId { get; set; }
        public string transactionPaymentRef { get; set; }
        public decimal amount { get; set; }
        public string result { get; set; }
    }

    public class RemoveBalanceRequest
    {
        public int userId { get; set; }
        public decimal amount { get; set; }
        public string reason { get; set; }
        public int channelId { get; set; }
        public int siteId { get; set; }
        public string code { get; set; }
    }

    public static class EvoucherRoutes
    {
        private const int Pending = 1;
        private const int Paid = 2;

        private static object Details(Store store, Evoucher voucher)
        {
            var card = store.Seed.cards.FirstOrDefault(c => c.cardId == voucher.cardId);
            return new
            {
                evoucher = new
                {
                    voucher.voucherId, voucher.transactionRef, voucher.statusTypeId, voucher.statusTypeName, voucher.deliveryOptionId,
                    deliveryOptionName = "Email", deliveryOptionCharge = 0, voucher.amount, voucher.unitPrice, voucher.message, voucher.persons,
                    cardData = card?.data, voucher.cardId, voucher.cardTypeId, voucher.nPeople, voucher.agreedTC, voucher.createdAt, voucher.updatedAt
                },
                cardDetails = card == null ? null : new { card.cardId, card.data, card.cardTypeId, card.expires, card.amount, securityCode = "", card.createdAt },
                configuration = store.Seed.evoucherTypes.FirstOrDefault(t => t.cardTypeId == voucher.cardTypeId)?.configuration
            };
        }

        /// <summary>A removal's error as the client reads it: one {code, message}.</summary>
        private static IResult RemovalError(int status, string code, string message) => Results.Json(new { code, message }, statusCode: status);

        public static void MapEvoucherRoutes(this WebApplication app, Store store)
        {
            var onSale = new Func<IEnumerable<EvoucherType>>(() => store.Seed.evoucherTypes.Where(t => t.configuration.isActive).OrderBy(t => t.configuration.orderSequence));

            app.MapGet("/availableEvouchers", (HttpContext context) => store.WithUser(context, user => Results.Json(onSale().ToList())));

            app.MapGet("/availableEvouchers/{cardTypeId:int}", (HttpContext context, int cardTypeId) => store.WithUser(context, user =>
                Results.Json(onSale().Where(t => t.cardTypeId == cardTypeId).ToList())));

            // Each purchase waits for its payment; its reference is the one the payment is made with.
            app.MapPost("/newEvoucher", (HttpContext context, List<NewEvoucherRequest> body) => store.WithUser(context, user =>
            {
                var vouchers = new List<Evoucher>();
                foreach (var request in body ?? new List<NewEvoucherRequest>())
                {
                    var type = onSale().FirstOrDefault(t => t.cardTypeId == request.cardTypeId);
                    if (type == null)
                        return Store.Error(404, "CARD_TYPE_NOT_FOUND", "This e-voucher is not on sale");
                    if (!request.agreedTC)
                        return Store.Error(400, "TERMS_NOT_AGREED", "The terms and conditions must be agreed");
                    if (Math.Round(request.amount, 2) != type.configuration.price)
                        return Store.Error(400, "INVALID_AMOUNT", "The amount is not the e-voucher's price");
                    var voucher = new Evoucher
                    {
                        voucherId = store.NextId(store.Seed.evouchers.Concat(vouchers), v => v.voucherId),
                        userId = user.userId,
                        statusTypeId = Pending,
                        statusTypeName = "PENDING",
                        deliveryOptionId = request.deliveryOptionId,
                        amount = type.configuration.price,
                        unitPrice = type.configuration.unitPrice,
                        message = request.message,
                        persons = request.persons ?? new List<EvoucherPerson>(),
                        cardTypeId = type.cardTypeId,
                        nPeople = request.nPeople,
                        agreedTC = true
                    };
                    voucher.transactionRef = "EV" + voucher.voucherId.ToString("D8", CultureInfo.InvariantCulture);
                    vouchers.Add(voucher);
                }
                store.Seed.evouchers.AddRange(vouchers);
                return Results.Json(vouchers.Select(v => Details(store, v)).ToList(), statusCode: 201);
            }));

            // A purchase is paid by a successful payment of its price made with its reference, used once; its card is
            // issued then.
            app.MapPost("/completeTransaction", (HttpContext context, CompleteTransactionRequest body) => store.WithUser(context, user =>
            {
                var voucher = store.Seed.evouchers.FirstOrDefault(v => v.userId == user.userId && v.transactionRef == body.transactionRef);
                if (voucher == null)
                    return Store.Error(404, "EVOUCHER_NOT_FOUND", "E-voucher not found");
                if (voucher.statusTypeId == Paid)
                    return Store.Error(400, "TRANSACTION_ALREADY_COMPLETED", "This e-voucher is paid already");
                var receipt = store.Seed.judo.Payment(body.paymentId, voucher.transactionRef, voucher.amount);
                if (!string.Equals(body.result, "SUCCESS", StringComparison.OrdinalIgnoreCase) || receipt == null)
                    return Store.Error(400, "PAYMENT_NOT_FOUND", "No payment of this e-voucher was made with the card payment service");
                receipt.usedFor = "e-voucher " + voucher.transactionRef;
                var type = store.Seed.evoucherTypes.First(t => t.cardTypeId == voucher.cardTypeId);
                var card = new Card
                {
                    cardId = store.NextId(store.Seed.cards, c => c.cardId),
                    userId = user.userId,
                    cardTypeId = voucher.cardTypeId,
                    amount = (double)voucher.amount,
                    expires = DateTime.UtcNow.AddDays(type.configuration.validFor)
                };
                card.data = "EV" + card.cardId.ToString("D10", CultureInfo.InvariantCulture);
                store.Seed.cards.Add(card);
                voucher.cardId = card.cardId;
                voucher.receiptId = receipt.receiptId;
                voucher.statusTypeId = Paid;
                voucher.statusTypeName = "PAID";
                voucher.updatedAt = DateTime.UtcNow;
                Store.Mail(user.email, $"Your e-voucher {voucher.transactionRef} ({type.configuration.description}): show the code {card.data} to redeem a ticket.");
                return Results.Json(new { voucher.transactionRef });
            }));

            app.MapGet("/myEvouchers", (HttpContext context) => store.WithUser(context, user =>
                Results.Json(store.Seed.evouchers.Where(v => v.userId == user.userId && v.statusTypeId == Paid).Select(v => Details(store, v)).ToList())));

            // Staff's list of every e-voucher; the filters leave out expired cards, cards with nothing left, pending purchases.
            app.MapGet("/evouchers", (HttpContext context, bool? includeExpired, bool? hasCardAmount, bool? includeOnlyCards) => store.WithUser(context, user =>
            {
                var now = DateTime.UtcNow;
                var cards = store.Seed.cards;
                return Results.Json(store.Seed.evouchers
                    .Where(v => includeOnlyCards != true || v.cardId != null)
                    .Where(v => hasCardAmount != true || cards.Any(c => c.cardId == v.cardId && c.amount > 0))
                    .Where(v => includeExpired != false || !cards.Any(c => c.cardId == v.cardId && c.expires < now))
                    .Select(v => Details(store, v)).ToList());
            }));

            // A ticket's price off the card (of the user named, when one is: a code read off a voucher names none); a
            // redemption code already used removes nothing again.
            app.MapPost("/cards/{cardId:int}/removebalance", (HttpContext context, int cardId, RemoveBalanceRequest body) => store.WithUser(context, staff =>
            {
                var card = store.Seed.cards.FirstOrDefault(c => c.cardId == cardId && (body.userId == 0 || c.userId == body.userId));
                if (card == null)
                    return RemovalError(404, "CARD_ID_NOT_FOUND", "Card not found");
                if (string.IsNullOrEmpty(body.code) || !store.Seed.balanceRemovals.Any(r => r.cardId == cardId && r.code == body.code))
                {
                    if (body.amount <= 0)
                        return RemovalError(400, "REDEMPTION_ERROR", "The amount to remove must be positive");
                    if ((decimal)card.amount < body.amount)
                        return RemovalError(400, "INSUFFICIENT_FUNDS", "There is not enough balance on the card");
                    card.amount = (double)((decimal)card.amount - body.amount);
                    card.updatedAt = DateTime.UtcNow;
                    store.Seed.balanceRemovals.Add(new BalanceRemoval
                    {
                        cardId = cardId, code = body.code, amount = body.amount, reason = body.reason, siteId = body.siteId, channelId = body.channelId, byUserId = staff.userId
                    });
                }
                return Results.Json(card.ToApi());
            }));
        }
    }
}
