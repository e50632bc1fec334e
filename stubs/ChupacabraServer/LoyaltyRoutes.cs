// Stand-in for the Chupacabra backend: the loyalty routes (cards, points, card codes, rewards and stamp cards,
// segments, promotion transactions and their history, feedback).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json.Serialization;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace ChupacabraServer
{
    public partial class Seed
    {
        public LoyaltyRules loyalty { get; set; } = new LoyaltyRules();
        public List<Card> cards { get; set; } = new List<Card>();
        public List<Reward> rewards { get; set; } = new List<Reward>();
        public List<CardReward> cardRewards { get; set; } = new List<CardReward>();
        public List<RewardTransaction> rewardTransactions { get; set; } = new List<RewardTransaction>();
        public List<Segment> segments { get; set; } = new List<Segment>();
        public List<FeedbackType> feedbackTypes { get; set; } = new List<FeedbackType>();
        public List<Feedback> feedbacks { get; set; } = new List<Feedback>();
        public List<CardCode> cardCodes { get; set; } = new List<CardCode>();
    }

    /// <summary>The tenant's loyalty scheme: its card type, points per pound paid, the welcome bonus.</summary>
    public class LoyaltyRules
    {
        public int cardTypeId { get; set; } = 2;
        public int pointsPerPound { get; set; } = 10;
        public int welcomePoints { get; set; }
    }

    public class Card
    {
        public int cardId { get; set; }
        public int userId { get; set; }
        public int cardTypeId { get; set; }
        public string data { get; set; }
        public bool enabled { get; set; } = true;
        public DateTime expires { get; set; } = DateTime.UtcNow.AddYears(5);
        public double points { get; set; }
        public double amount { get; set; }
        public DateTime createdAt { get; set; } = DateTime.UtcNow;
        public DateTime updatedAt { get; set; } = DateTime.UtcNow;

        public object ToApi() => new { cardId, data, cardTypeId, enabled, expires, points, amount, createdAt, updatedAt };
    }

    /// <summary>A one-time code for a card, shown as the card's barcode at the till.</summary>
    public class CardCode
    {
        public int cardId { get; set; }
        public string code { get; set; }
        public bool master { get; set; }
        public DateTime expiresIn { get; set; }
        public DateTime createdAt { get; set; }
        public DateTime updatedAt { get; set; }
    }

    public class RewardAttribute
    {
        public int attributeId { get; set; }
        public string value { get; set; }
    }

    /// <summary>
    /// An offer. Attribute 1 (location) holds the id of a site where it applies. A stamp card
    /// (quantityRequired &gt; 0) counts the purchases of its productIds (the server's own field).
    /// </summary>
    public class Reward
    {
        public int rewardId { get; set; }
        public string type { get; set; }
        public string description { get; set; }
        public string customerDescription { get; set; }
        public string imageUrl { get; set; }
        public string promotionDetails { get; set; }
        public bool enabled { get; set; } = true;
        public string showOnMobile { get; set; } = "true";
        public int? quantityRequired { get; set; }
        public List<RewardAttribute> rewardAttributes { get; set; } = new List<RewardAttribute>();
        public List<int> productIds { get; set; } = new List<int>();
        public DateTime createdAt { get; set; } = DateTime.UtcNow;
        public DateTime updatedAt { get; set; } = DateTime.UtcNow;

        public object ToApi(bool includeAttributes) => new
        {
            rewardId, type, description, customerDescription, imageUrl, promotionDetails, showOnMobile, quantityRequired,
            rewardAttributes = includeAttributes ? rewardAttributes : null, createdAt, updatedAt
        };

        public bool AtSite(int siteId) => siteId <= 0 || !rewardAttributes.Any(a => a.attributeId == 1)
                                          || rewardAttributes.Any(a => a.attributeId == 1 && a.value == siteId.ToString(CultureInfo.InvariantCulture));
    }

    /// <summary>A card's progress on a reward: stamps bought, free items earned and redeemed.</summary>
    public class CardReward
    {
        public int cardId { get; set; }
        public int rewardId { get; set; }
        public int numberPurchased { get; set; }
        public int quantityRequired { get; set; }
        public int totalFreeItems { get; set; }
        public int freeItemsRedeemed { get; set; }
        public int availableFreeItems { get; set; }
        public DateTime dateLastRedemption { get; set; }
        public DateTime createdAt { get; set; } = DateTime.UtcNow;
        public DateTime updatedAt { get; set; } = DateTime.UtcNow;
    }

    public class RewardTransactionDetail
    {
        public string productDescription { get; set; }
        public double? price { get; set; }
    }

    public class RewardTransaction
    {
        public int rewardTransactionId { get; set; }
        public string reference { get; set; }
        public int cardId { get; set; }
        public int userId { get; set; }
        public int siteId { get; set; }
        public int locationId { get; set; }
        public int channelId { get; set; }
        public int orderId { get; set; }
        public float? totalAmount { get; set; }
        public decimal? totalDiscount { get; set; }
        public int? totalPointsEarned { get; set; }
        public int? totalPointsRedeemed { get; set; }
        public int totalQty { get; set; }
        public DateTime createdAt { get; set; }
        public DateTime? updatedAt { get; set; }
        public List<RewardTransactionDetail> rewardTransactionDetails { get; set; } = new List<RewardTransactionDetail>();

        /// <summary>Seed data only: how many days before the server's start the transaction was made.</summary>
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public int? daysAgo { get; set; }
    }

    /// <summary>A group of cards that some offers are for.</summary>
    public class Segment
    {
        public int segmentId { get; set; }
        public string description { get; set; }
        public List<int> cardIds { get; set; } = new List<int>();
    }

    public class FeedbackType
    {
        public int feedbackTypeId { get; set; }
        public string subject { get; set; }
    }

    public class Feedback
    {
        public int feedbackId { get; set; }
        public int userId { get; set; }
        public string email { get; set; }
        public int feedbackTypeId { get; set; }
        public string body { get; set; }
        public DateTime createdAt { get; set; }
    }

    public class AllocateCardRequest
    {
        public int cardTypeId { get; set; }
    }

    public class PromotionProduct
    {
        public int productId { get; set; }
        public int productGroupId { get; set; }
        public int quantity { get; set; }
        public decimal price { get; set; }
        public decimal total { get; set; }
    }

    /// <summary>The body of POST /cards/promotiontransaction (the client's GetPromotionTransactionPost).</summary>
    public class PromotionTransactionRequest
    {
        public int cardId { get; set; }
        public int channelId { get; set; }
        public int siteId { get; set; }
        public decimal total { get; set; }
        public decimal cashAmount { get; set; }
        public decimal cashlessAmount { get; set; }
        public decimal cardAmount { get; set; }
        public int pointsAmount { get; set; }
        public int orderId { get; set; }
        public List<PromotionProduct> products { get; set; } = new List<PromotionProduct>();
    }

    public class FeedbackRequest
    {
        public int feedbackTypeId { get; set; }
        public string body { get; set; }
    }

    public static class LoyaltyRoutes
    {
        /// <summary>The points a payment earns: whole points, pointsPerPound for each pound paid.</summary>
        public static int PointsEarned(this Store store, decimal paid)
            => (int)Math.Floor(paid * store.Seed.loyalty.pointsPerPound);

        /// <summary>A new card for the user, its data the number shown as its barcode.</summary>
        public static Card NewCard(this Store store, int userId, int cardTypeId)
        {
            var card = new Card { cardId = store.NextId(store.Seed.cards, c => c.cardId), userId = userId, cardTypeId = cardTypeId };
            card.data = "6337" + card.cardId.ToString("D12", CultureInfo.InvariantCulture);
            store.Seed.cards.Add(card);
            return card;
        }

        /// <summary>The user's own card with that id, or null.</summary>
        public static Card CardOf(this Store store, User user, int cardId)
            => store.Seed.cards.FirstOrDefault(c => c.cardId == cardId && c.userId == user.userId);

        private static IResult NoCard() => Store.Error(404, "CARD_ID_NOT_FOUND", "Card not found");

        private static CardReward Progress(Store store, Card card, Reward reward)
        {
            var progress = store.Seed.cardRewards.FirstOrDefault(r => r.cardId == card.cardId && r.rewardId == reward.rewardId);
            if (progress == null)
            {
                progress = new CardReward { cardId = card.cardId, rewardId = reward.rewardId, quantityRequired = reward.quantityRequired ?? 0 };
                store.Seed.cardRewards.Add(progress);
            }
            progress.updatedAt = DateTime.UtcNow;
            return progress;
        }

        /// <summary>
        /// Records a sale on the card: the points its paid amounts earn, the points it spends, a stamp on
        /// each stamp card for each product bought (a free item every quantityRequired stamps). The first
        /// transaction of a card with nothing bought is its welcome: the welcome bonus and the WELCOME rewards.
        /// </summary>
        public static RewardTransaction PromotionTransaction(this Store store, User user, Card card, PromotionTransactionRequest body)
        {
            var products = body.products ?? new List<PromotionProduct>();
            var earned = store.PointsEarned(body.cardAmount + body.cashAmount + body.cashlessAmount);
            var details = products.Select(p => new RewardTransactionDetail { productDescription = $"{p.quantity} x product {p.productId}", price = (double)p.total }).ToList();
            if (products.Count == 0 && body.total == 0 && !store.Seed.rewardTransactions.Any(t => t.cardId == card.cardId))
            {
                earned += store.Seed.loyalty.welcomePoints;
                details.Add(new RewardTransactionDetail { productDescription = "Welcome bonus" });
                foreach (var reward in store.Seed.rewards.Where(r => r.enabled && r.type == "WELCOME"))
                {
                    var progress = Progress(store, card, reward);
                    progress.totalFreeItems++;
                    progress.availableFreeItems++;
                }
            }
            foreach (var product in products)
                foreach (var reward in store.Seed.rewards.Where(r => r.enabled && r.quantityRequired > 0 && r.productIds.Contains(product.productId)))
                {
                    var progress = Progress(store, card, reward);
                    progress.numberPurchased += product.quantity;
                    progress.totalFreeItems = progress.numberPurchased / reward.quantityRequired.Value;
                    progress.availableFreeItems = progress.totalFreeItems - progress.freeItemsRedeemed;
                }
            // The points paid with were taken off the card when the order was confirmed; here they are recorded.
            card.points += earned;
            card.updatedAt = DateTime.UtcNow;
            var transaction = new RewardTransaction
            {
                rewardTransactionId = store.NextId(store.Seed.rewardTransactions, t => t.rewardTransactionId),
                cardId = card.cardId,
                userId = user.userId,
                siteId = body.siteId,
                locationId = store.Seed.sites.FirstOrDefault(s => s.siteId == body.siteId)?.locationId ?? 0,
                channelId = body.channelId,
                orderId = body.orderId,
                totalAmount = (float)body.total,
                totalPointsEarned = earned,
                totalPointsRedeemed = body.pointsAmount,
                totalQty = products.Sum(p => p.quantity),
                createdAt = DateTime.UtcNow,
                rewardTransactionDetails = details
            };
            transaction.reference = "RT" + transaction.rewardTransactionId.ToString("D6", CultureInfo.InvariantCulture);
            store.Seed.rewardTransactions.Add(transaction);
            return transaction;
        }

        private static bool TryDay(string text, out DateTime day)
            => DateTime.TryParseExact(text, "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out day);

        public static void MapLoyaltyRoutes(this WebApplication app, Store store)
        {
            // The seed's past transactions are dated from the server's start.
            foreach (var transaction in store.Seed.rewardTransactions.Where(t => t.daysAgo.HasValue))
            {
                transaction.createdAt = DateTime.UtcNow.Date.AddHours(12).AddDays(-transaction.daysAgo.Value);
                transaction.daysAgo = null;
            }

            app.MapGet("/mycards", (HttpContext context) => store.WithUser(context, user =>
                Results.Json(store.Seed.cards.Where(c => c.userId == user.userId).Select(c => c.ToApi()).ToList())));

            // One card of the scheme's type per user.
            app.MapPost("/AllocateCard", (HttpContext context, AllocateCardRequest body) => store.WithUser(context, user =>
            {
                if (body.cardTypeId != store.Seed.loyalty.cardTypeId)
                    return Store.Error(400, "CARD_TYPE_NOT_FOUND", "Card type not found");
                if (store.Seed.cards.Any(c => c.userId == user.userId && c.cardTypeId == body.cardTypeId))
                    return Store.Error(400, "CARD_ALREADY_ALLOCATED", "A card is already allocated to this user");
                return Results.Json(store.NewCard(user.userId, body.cardTypeId).ToApi(), statusCode: 201);
            }));

            app.MapPost("/cards/{cardId:int}/requestcode", (HttpContext context, int cardId) => store.WithUser(context, user =>
            {
                var card = store.CardOf(user, cardId);
                if (card == null)
                    return NoCard();
                var now = DateTime.UtcNow;
                var code = new CardCode { cardId = card.cardId, code = Guid.NewGuid().ToString("N").Substring(0, 12).ToUpperInvariant(), expiresIn = now.AddMinutes(5), createdAt = now, updatedAt = now };
                store.Seed.cardCodes.RemoveAll(c => c.cardId == card.cardId);
                store.Seed.cardCodes.Add(code);
                return Results.Json(code);
            }));

            app.MapPost("/cards/promotiontransaction", (HttpContext context, PromotionTransactionRequest body) => store.WithUser(context, user =>
            {
                var card = store.CardOf(user, body.cardId);
                if (card == null)
                    return NoCard();
                return Results.Json(store.PromotionTransaction(user, card, body), statusCode: 201);
            }));

            app.MapGet("/cards/{cardId:int}/rewardTransactions/{start}/{end}", (HttpContext context, int cardId, string start, string end) => store.WithUser(context, user =>
            {
                if (store.CardOf(user, cardId) == null)
                    return NoCard();
                if (!TryDay(start, out var from) || !TryDay(end, out var to))
                    return Store.Error(400, "INVALID_DATE", "Dates are yyyyMMdd");
                var transactions = store.Seed.rewardTransactions
                    .Where(t => t.cardId == cardId && t.createdAt >= from && t.createdAt < to.AddDays(1))
                    .OrderByDescending(t => t.createdAt).ToList();
                return Results.Json(new { rewardTransactions = transactions, cardBalanceAdjustments = new object[0], cardPointsAdjustments = new object[0] });
            }));

            app.MapGet("/rewards", (HttpContext context, bool? enabled, string mobile, bool? includeAttributes) => store.WithUser(context, user =>
                Results.Json(store.Seed.rewards
                    .Where(r => enabled == null || r.enabled == enabled)
                    .Where(r => mobile != "yes" || r.showOnMobile == "true")
                    .Select(r => r.ToApi(includeAttributes == true)).ToList())));

            app.MapGet("/myrewards/{cardId:int}", (HttpContext context, int cardId) => store.WithUser(context, user =>
                store.CardOf(user, cardId) == null
                    ? NoCard()
                    : Results.Json(store.Seed.cardRewards.Where(r => r.cardId == cardId).ToList())));

            // The card's rewards that run at the site (all of them when no site is chosen).
            app.MapGet("/activeRewards", (HttpContext context, int siteId, int cardId) => store.WithUser(context, user =>
                store.CardOf(user, cardId) == null
                    ? NoCard()
                    : Results.Json(store.Seed.cardRewards
                        .Where(p => p.cardId == cardId && store.Seed.rewards.Any(r => r.rewardId == p.rewardId && r.enabled && r.AtSite(siteId)))
                        .ToList())));

            app.MapGet("/segments/{segmentId:int}/stats/{cardId:int}", (HttpContext context, int segmentId, int cardId) => store.WithUser(context, user =>
            {
                var segment = store.Seed.segments.FirstOrDefault(s => s.segmentId == segmentId);
                return segment == null
                    ? Store.Error(404, "SEGMENT_NOT_FOUND", "Segment not found")
                    : Results.Json(new { segmentId, cardId, linked = segment.cardIds.Contains(cardId) });
            }));

            app.MapGet("/feedbacktype", (HttpContext context) => store.WithUser(context, user => Results.Json(store.Seed.feedbackTypes)));

            // What the backend would forward to the support team is printed instead.
            app.MapPost("/feedback", (HttpContext context, FeedbackRequest body) => store.WithUser(context, user =>
            {
                var type = store.Seed.feedbackTypes.FirstOrDefault(t => t.feedbackTypeId == body.feedbackTypeId);
                if (type == null)
                    return Store.Error(400, "FEEDBACK_TYPE_NOT_FOUND", "Feedback type not found");
                if (string.IsNullOrWhiteSpace(body.body))
                    return Store.Error(400, "INVALID_REQUEST", "The message is empty");
                var feedback = new Feedback
                {
                    feedbackId = store.NextId(store.Seed.feedbacks, f => f.feedbackId),
                    userId = user.userId,
                    email = user.email,
                    feedbackTypeId = type.feedbackTypeId,
                    body = body.body,
                    createdAt = DateTime.UtcNow
                };
                store.Seed.feedbacks.Add(feedback);
                Console.WriteLine($"[feedback] from {user.email} ({type.subject}): {body.body}");
                return Results.Json(feedback, statusCode: 201);
            }));
        }
    }
}
