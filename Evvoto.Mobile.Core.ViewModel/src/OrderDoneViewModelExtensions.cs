/*
 * Builds the display model for a finished order from an API order, matching its location and site
 * ids against the supplied lists and taking the currency symbol from the Splat service locator.
 * Text fields are derived in place: the title joins the line descriptions, the date is shown in
 * local time, and the token keeps only its last hyphen-separated part. The delivery method text
 * comes from the private order-type helper.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Evvoto.Mobile.Core.Interfaces;
using Evvoto.Mobile.Core.Models.Api;
using Splat;

namespace Evvoto.Mobile.Core.ViewModel
{
    public static class OrderDoneViewModelExtensions
    {
        /// <summary>
        /// Both lists must be non-null; an id with no match leaves the location or site name null.
        /// </summary>
        public static OrderDoneViewModel ToOrderDone(
            this ApiOrder order,
            List<ApiLocation> locations,
            List<ApiSite> sites)
        {
            // Line discounts are taken off the order total, e.g. total 20.00 with discounts 1.50
            // and 0.50 shows 18.00.
            var baseTotal = order.priceTotal;

            if (order.orderLines != null && order.orderLines.Any())
            {
                baseTotal -= order.orderLines.Sum(x => x.discount);
            }

            // The title joins short descriptions with commas, e.g. "Tea" and "Cake" give "Tea,
            // Cake"; the Any check keeps Aggregate off an empty list, where it would throw. A
            // token "ab-12-xy" yields "xy".
            return new OrderDoneViewModel
            {
                Id = order.token,
                Title = order.orderLines != null && order.orderLines.Any()
                    ? (order.orderLines.Select(line => line.shortDescription).Aggregate((current, next) =>
                        $"{current}, {next}") ?? string.Empty).Trim()
                    : string.Empty,
                Amount = baseTotal.ToString("0.00"),
                Currency = Locator.Current.GetService<ICurrencyService>().Symbol.ToString(),
                Date =
                    $"{TimeZoneInfo.ConvertTimeFromUtc(order.orderDate, TimeZoneInfo.Local).ToString("dd-MM-yyyy", CultureInfo.InvariantCulture)} {TimeZoneInfo.ConvertTimeFromUtc(order.orderDate, TimeZoneInfo.Local).ToShortTimeString()}",
                DateTime = order.orderDate,
                Token = string.IsNullOrWhiteSpace(order.token) || !order.token.Contains("-")
                    ? string.Empty
                    : order.token.Split('-').Last(),
                LocationName = locations.FirstOrDefault(x => x.locationId.Equals(order.locationId))
                    ?.shortDescription,
                SiteName = sites.FirstOrDefault(x => x.siteId.Equals(order.siteId))?.description,
                DeliveryMethod = GetDeliveryMethod(order.orderTypeId)
            };
        }

        /// <summary>
        /// Null and unknown order types both count as collection.
        /// </summary>
        private static string GetDeliveryMethod(int? orderTypeId)
        {
            if (orderTypeId == null)
                return "Collection";
            switch (orderTypeId)
            {
                // API order type ids are compared with BasketDelivery values cast to int, so both
                // must share the same numbering.
                case (int)BasketDelivery.Delivery:
                    return "Delivery";
                case (int)BasketDelivery.Room:
                    return "Room";
                case (int)BasketDelivery.Table:
                    return "Table";
                default:
                    return "Collection";
            }
        }
    }
}
