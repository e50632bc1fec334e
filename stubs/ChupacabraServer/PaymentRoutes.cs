// Stand-in for the Chupacabra backend: the user's saved payment cards (/userCards). A card is saved only when the
// card payment service registered it (JudoRoutes.cs).
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace ChupacabraServer
{
    public partial class Seed
    {
        public List<UserCard> userCards { get; set; } = new List<UserCard>();
    }

    /// <summary>A saved card: the card payment service's token for it, and the payment that verified it.</summary>
    public class UserCard
    {
        public int cardId { get; set; }
        public int userId { get; set; }
        public string cardToken { get; set; }
        public string lastDigits { get; set; }
        public string cardType { get; set; }
        public bool isDefault { get; set; }
        public string consumerReference { get; set; }
        public string consumerToken { get; set; }
        public DateTime createdAt { get; set; } = DateTime.UtcNow;
        public DateTime updatedAt { get; set; } = DateTime.UtcNow;
        public long? receiptId { get; set; }
        public string paymentReference { get; set; }
        public decimal amount { get; set; }
    }

    public class PostUserCardRequest
    {
        public string cardToken { get; set; }
        public string lastDigits { get; set; }
        public string cardType { get; set; }
        public bool? isDefault { get; set; }
        public string consumerReference { get; set; }
        public string consumerToken { get; set; }
        public CardTransactionDetails transactionDetails { get; set; }
    }

    public class CardTransactionDetails
    {
        public string receiptId { get; set; }
        public string paymentReference { get; set; }
        public decimal amount { get; set; }
    }

    public static class PaymentRoutes
    {
        private static IResult NoCard() => Store.Error(404, "USER_CARD_NOT_FOUND", "Card not found");

        /// <summary>Makes the card the user's only default card.</summary>
        private static void MakeDefault(Store store, UserCard card)
        {
            foreach (var other in store.Seed.userCards.Where(c => c.userId == card.userId))
            {
                other.isDefault = other == card;
                other.updatedAt = DateTime.UtcNow;
            }
        }

        public static void MapPaymentRoutes(this WebApplication app, Store store)
        {
            app.MapGet("/userCards", (HttpContext context) => store.WithUser(context, user =>
                Results.Json(store.Seed.userCards.Where(c => c.userId == user.userId).ToList())));

            // A card is saved with the receipt of its registration, or, sent without one (as e-voucher cards are), with the
            // consumer token it was registered for; the user's first card becomes the default.
            app.MapPost("/userCards", (HttpContext context, PostUserCardRequest body) => store.WithUser(context, user =>
            {
                var receipt = store.Seed.judo.receipts.FirstOrDefault(r => r.registration && r.cardToken == body.cardToken && (body.transactionDetails == null
                    ? r.consumerToken == body.consumerToken : r.receiptId.ToString() == body.transactionDetails.receiptId));
                if (string.IsNullOrEmpty(body.cardToken) || receipt == null)
                    return Store.Error(400, "INVALID_CARD", "The card was not registered with the payment provider");
                var card = new UserCard
                {
                    cardId = store.NextId(store.Seed.userCards, c => c.cardId),
                    userId = user.userId,
                    cardToken = body.cardToken,
                    lastDigits = body.lastDigits,
                    cardType = body.cardType,
                    consumerReference = body.consumerReference,
                    consumerToken = body.consumerToken,
                    receiptId = receipt.receiptId,
                    paymentReference = body.transactionDetails?.paymentReference,
                    amount = body.transactionDetails?.amount ?? 0
                };
                var first = !store.Seed.userCards.Any(c => c.userId == user.userId);
                store.Seed.userCards.Add(card);
                if (first || body.isDefault == true)
                    MakeDefault(store, card);
                return Results.Json(card);
            }));

            app.MapPost("/userCards/default/{cardId:int}", (HttpContext context, int cardId) => store.WithUser(context, user =>
            {
                var card = store.Seed.userCards.FirstOrDefault(c => c.cardId == cardId && c.userId == user.userId);
                if (card == null)
                    return NoCard();
                MakeDefault(store, card);
                return Results.Json(card);
            }));

            // Removing the default card makes the user's first remaining card the default.
            app.MapDelete("/userCards/{cardId:int}", (HttpContext context, int cardId) => store.WithUser(context, user =>
            {
                var card = store.Seed.userCards.FirstOrDefault(c => c.cardId == cardId && c.userId == user.userId);
                if (card == null)
                    return NoCard();
                store.Seed.userCards.Remove(card);
                var next = store.Seed.userCards.FirstOrDefault(c => c.userId == user.userId);
                if (card.isDefault && next != null)
                    MakeDefault(store, next);
                return Results.Ok();
            }));
        }
    }
}
