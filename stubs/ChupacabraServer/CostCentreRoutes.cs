// Stand-in for the Chupacabra backend: the cost centres a user may charge orders to (those of the company
// whose e-mail domain the user has), and the money balance on a user's loyalty card that orders are paid with.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace ChupacabraServer
{
    public partial class Seed
    {
        public List<CostCentre> costCentres { get; set; } = new List<CostCentre>();
    }

    /// <summary>A company's cost centre: its users are those whose e-mail address is of the company's domain.</summary>
    public class CostCentre
    {
        public int costCentreId { get; set; }
        public string costCentreCode { get; set; }
        public string domain { get; set; }
    }

    public partial class Store
    {
        public IEnumerable<CostCentre> CostCentresOf(User user)
            => Seed.costCentres.Where(c => user.email?.EndsWith("@" + c.domain, StringComparison.OrdinalIgnoreCase) == true);

        public double CardBalanceOf(int userId) => Seed.cards.FirstOrDefault(c => c.userId == userId)?.amount ?? 0;

        /// <summary>Takes the amount off the balance of the user's card; false, and nothing taken, when it holds less.</summary>
        public bool TakeBalance(int userId, decimal amount)
        {
            var card = Seed.cards.FirstOrDefault(c => c.userId == userId);
            if (card == null || (decimal)card.amount < amount)
                return false;
            card.amount = (double)((decimal)card.amount - amount);
            card.updatedAt = DateTime.UtcNow;
            return true;
        }

        /// <summary>
        /// Why the payment of a balance or cost-centre payment cannot be taken, or null once taken: the
        /// balance must cover what is due, the cost centre must be one of the user's.
        /// </summary>
        public IResult TakeAccountPayment(User user, PaymentRequest payment, decimal due)
        {
            if (payment.paymentMethod == "BALANCE" && !TakeBalance(user.userId, due))
                return Error(400, "INSUFFICIENT_FUNDS", "There is not enough balance on the card to pay this order");
            if (payment.paymentMethod == "COSTCENTRE" && !CostCentresOf(user).Any(c => c.costCentreId == payment.costCentreId))
                return Error(400, "COST_CENTRE_NOT_FOUND", "This cost centre cannot be charged by this user");
            return null;
        }
    }

    public static class CostCentreRoutes
    {
        public static void MapCostCentreRoutes(this WebApplication app, Store store)
        {
            app.MapGet("/myCostCentreCodes", (HttpContext context) => store.WithUser(context, user =>
                Results.Json(store.CostCentresOf(user).Select(c => new { c.costCentreId, c.costCentreCode }).ToList())));

            // The stand-in's own control for tests and runs: the money on a user's card (giving the user a card if none yet).
            app.MapPost("/standin/cardBalance", (string email, double amount) =>
            {
                lock (store.Lock)
                {
                    var user = store.FindUser(email);
                    if (user == null)
                        return Results.NotFound();
                    (store.Seed.cards.FirstOrDefault(c => c.userId == user.userId) ?? store.NewCard(user.userId, store.Seed.loyalty.cardTypeId)).amount = amount;
                    return Results.Ok();
                }
            });
        }
    }
}
