// Stand-in for the Chupacabra backend: topping up a loyalty card's balance (POST /cards/{cardId}/addbalance) with a
// top-up the card payment service (JudoRoutes.cs) was paid, each payment once.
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
        public List<CardTopUp> topUps { get; set; } = new List<CardTopUp>();
    }

    public class CardTopUp
    {
        public int cardId { get; set; }
        public int userId { get; set; }
        public decimal amount { get; set; }
        public long receiptId { get; set; }
        public int channelId { get; set; }
        public DateTime createdAt { get; set; } = DateTime.UtcNow;
    }

    public class TopUpPayment
    {
        public string paymentId { get; set; }
        public string transactionId { get; set; }
        public string merchantId { get; set; }
        public string result { get; set; }
        public string reason { get; set; }
    }

    public class AddBalanceRequest
    {
        public int userId { get; set; }
        public TopUpPayment payment { get; set; }
        public decimal amount { get; set; }
        public int channelId { get; set; }
    }

    public static class TopUpRoutes
    {
        public static void MapTopUpRoutes(this WebApplication app, Store store)
        {
            app.MapPost("/cards/{cardId:int}/addbalance", (HttpContext context, int cardId, AddBalanceRequest body) => store.WithUser(context, user =>
            {
                var card = store.CardOf(user, cardId);
                if (card == null || body.userId != user.userId)
                    return Store.Error(404, "CARD_ID_NOT_FOUND", "Card not found");
                var amount = Math.Round(body.amount, 2);
                var receipt = store.Seed.judo.Payment(body.payment?.transactionId, body.payment?.paymentId, amount);
                if (!string.Equals(body.payment?.result, "success", StringComparison.OrdinalIgnoreCase) || receipt == null)
                    return Store.Error(400, "PAYMENT_NOT_FOUND", "No top-up of this amount was paid with the card payment service");
                receipt.usedFor = "top-up of card " + cardId;
                card.amount = (double)((decimal)card.amount + amount);
                card.updatedAt = DateTime.UtcNow;
                store.Seed.topUps.Add(new CardTopUp { cardId = cardId, userId = user.userId, amount = amount, receiptId = receipt.receiptId, channelId = body.channelId });
                return Results.Json(card.ToApi());
            }));
        }
    }
}
