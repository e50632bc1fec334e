/*
 * Counts the offers whose notification window contains the current local time, with both the start
 * and end dates inclusive.
 */
using System.Linq;
using Evvoto.Mobile.Core.Models;

namespace Evvoto.Mobile.Core.Services
{
    public static class OfferExtensions
    {
        public static int AvailableOfferCount(this System.Collections.Generic.List<Offer> offers)
        {
            return offers.Where(x => x.NotificationStartDate <= System.DateTime.Now &&
                                     x.NotificationEndDate >= System.DateTime.Now)
                .Count();
        }
    }
}
