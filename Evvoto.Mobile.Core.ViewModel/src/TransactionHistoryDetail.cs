/*
 * Holds one detail line of a transaction and derives a formatted price and a has-price flag from
 * Price. WhenAnyValue emits on subscription, so a new instance starts with the formatted zero and
 * HasPrice false.
 */
using System;
using System.Reactive.Linq;
using Evvoto.Mobile.Core.Interfaces;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Splat;

namespace Evvoto.Mobile.Core.ViewModel
{
    public class TransactionHistoryDetail : ReactiveObject
    {
        private readonly ICurrencyService _currencyService;

        [Reactive]
        public string Name { get; set; }

        [Reactive]
        public double Price { get; set; }

        [Reactive]
        public string FormattedPrice { get; set; }

        /// <summary>
        /// Set by TransactionHistoryModel: true for every detail except the last in its list.
        /// </summary>
        [Reactive]
        public bool IsNotLast { get; set; }

        [Reactive]
        public bool HasPrice { get; set; }

        public TransactionHistoryDetail(ICurrencyService currencyService = null)
        {
            _currencyService = currencyService ?? Locator.Current.GetService<ICurrencyService>();

            this.WhenAnyValue(x => x.Price)
                .Do((double price) => FormattedPrice = _currencyService.Format(price))
                .Do((double price) => HasPrice = price > 0)
                .Subscribe();
        }
    }
}
