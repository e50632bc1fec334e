/*
 * Represents one transaction in the history, with points earned and redeemed and its detail lines.
 * Price is kept formatted through the currency service. Assigning a non-empty detail list marks
 * which detail is last, on the main thread. IdComparer lets collections match entries by Id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using Evvoto.Mobile.Core.Interfaces;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Splat;

namespace Evvoto.Mobile.Core.ViewModel
{
    public class TransactionHistoryModel : ReactiveObject
    {
        private readonly ICurrencyService _currencyService;

        /// <summary>
        /// Compares by Id and runtime type only, so two instances with Id 7 but different prices or
        /// dates count as the same entry.
        /// </summary>
        public static IEqualityComparer<TransactionHistoryModel> IdComparer { get; } = new IdEqualityComparer();

        [Reactive]
        public int Id { get; set; }

        [Reactive]
        public DateTime Date { get; set; }

        [Reactive]
        public double Price { get; set; }

        [Reactive]
        public string FormattedPrice { get; set; }

        [Reactive]
        public int PointEarned { get; set; }

        [Reactive]
        public int PointRedeemed { get; set; }

        [Reactive]
        public List<TransactionHistoryDetail> TransactionHistoryDetails { get; set; }

        public TransactionHistoryModel(ICurrencyService currencyService = null)
        {
            _currencyService = currencyService ?? Locator.Current.GetService<ICurrencyService>();

            this.WhenAnyValue(x => x.Price)
                .Do((double x) => FormattedPrice = _currencyService.Format(x))
                .Subscribe();

            // Reacts only when the list itself is replaced; adding to the same List instance
            // raises nothing. In a one-item list, that item ends with IsNotLast false.
            this.WhenAnyValue(x => x.TransactionHistoryDetails)
                .Where(x => x != null && x.Any())
                .ObserveOn(RxApp.MainThreadScheduler)
                .Do(details =>
                {
                    details.ForEach(d => d.IsNotLast = true);
                    details.Last().IsNotLast = false;
                })
                .Subscribe();
        }

        private sealed class IdEqualityComparer : IEqualityComparer<TransactionHistoryModel>
        {
            public bool Equals(TransactionHistoryModel x, TransactionHistoryModel y)
            {
                if (ReferenceEquals(x, y))
                {
                    return true;
                }

                if (ReferenceEquals(x, null))
                {
                    return false;
                }

                if (ReferenceEquals(y, null))
                {
                    return false;
                }

                // Different runtime types never match, even with equal Ids.
                if (x.GetType() != y.GetType())
                {
                    return false;
                }

                return x.Id == y.Id;
            }

            public int GetHashCode(TransactionHistoryModel obj)
            {
                // Uses Id as the hash, which agrees with Equals because equal entries share an Id.
                return obj.Id;
            }
        }
    }
}
