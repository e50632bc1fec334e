/*
 * Turns an API order line into display-ready values: a trimmed name, a price formatted by the
 * currency service resolved from Splat's locator, and one extra per line option. The product view
 * model adds extras in option order and sets ShowExtras only when at least one exists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Evvoto.Mobile.Core.Models;
using Evvoto.Mobile.Core.Models.Api;
using Evvoto.Mobile.Core.Interfaces;
using Splat;

namespace Evvoto.Mobile.Core.ViewModel
{
    public class OrderDetailProductViewModel
    {
        public string Name { get; set; }

        public string OriginalPrice { get; set; }

        public List<OrderDetailProductExtra> Extras { get; set; }

        public bool ShowExtras { get; set; }

        public OrderDetailProductViewModel(ApiOrderLine orderLine)
        {
            Name = orderLine.shortDescription.Trim();
            OriginalPrice = Splat.Locator.Current.GetService<ICurrencyService>().Format(orderLine.price);

            Extras = new List<OrderDetailProductExtra>();
            foreach (var orderLineOption in orderLine.orderLineOptions)
            {
                Extras.Add(new OrderDetailProductExtra(orderLineOption));
            }

            ShowExtras = Extras.Any();
        }
    }

    public class OrderDetailProductExtra
    {
        public OrderDetailProductExtra(ApiOrderLineOption lineOption)
        {
            Name = lineOption.shortDescription;
            PriceValue = Splat.Locator.Current.GetService<ICurrencyService>().Format(lineOption.price);
            // A zero or negative option price is still formatted, but ShowPrice is false, so a
            // free option shows only its name.
            ShowPrice = lineOption.price > 0;
        }

        public string Name { get; set; }

        public string PriceValue { get; set; }

        public bool ShowPrice { get; set; }
    }
}
