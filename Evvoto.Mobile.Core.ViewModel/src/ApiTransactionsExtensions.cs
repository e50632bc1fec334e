/*
 * Turns API reward transactions into history models, then buckets those models into month groups
 * for display. ToModel flattens each transaction into one price, a date, point totals and its
 * product lines. ToViewModel takes that list and labels each group with the upper-cased locale
 * month name of its first item.
 */
using Evvoto.Mobile.Core.Models.Api;
using Evvoto.Mobile.Core.ViewModel.Extensions;
using System.Collections.Generic;
using System.Linq;

namespace Evvoto.Mobile.Core.ViewModel
{
    public static class ApiTransactionsExtensions
    {
        /// <summary>
        /// Groups by calendar month and year; groups keep first-seen order while items inside are
        /// newest first.
        /// </summary>
        public static List<TransactionHistoryGroupModel> ToViewModel(this List<TransactionHistoryModel> list)
        {
            var groupedByMonth = new List<TransactionHistoryGroupModel>();
            // The anonymous key compares by value, so March of two different years forms two
            // separate groups.
            foreach (var item in list.GroupBy(t => new { t.Date.Month, t.Date.Year }))
            {
                // A GroupBy group is never empty, so FirstOrDefault never returns null here; the
                // header uses the first-seen item's date, which need not be the newest.
                var transactionGroup = new TransactionHistoryGroupModel
                {
                    Date = item.FirstOrDefault().Date,
                    Month = item.FirstOrDefault().Date.ToMonthLocale().ToUpper()
                };
                transactionGroup.AddRange(item.OrderByDescending(x => x.Date));
                groupedByMonth.Add(transactionGroup);
            }

            // An empty input list gives an empty result.
            return groupedByMonth;
        }

        public static List<TransactionHistoryModel> ToModel(this ApiTransactions apiTransactions)
        {
            // Price is the total minus any discount; a missing total gives 0 and ignores the
            // discount, e.g. 20 total, 5 discount gives 15.
            return apiTransactions.rewardTransactions.Select(transaction => {
                double price = 0;
                if (transaction.totalAmount.HasValue)
                {
                    price = transaction.totalAmount.Value;
                    if (transaction.totalDiscount.HasValue)
                    {
                        price -= (double)transaction.totalDiscount.Value;
                    }
                }

                // Date uses updatedAt and falls back to createdAt only when it is null; missing
                // point totals and line prices become 0.
                return new TransactionHistoryModel
                {
                    Id = transaction.rewardTransactionId,
                    Date = transaction.updatedAt ?? transaction.createdAt,
                    PointEarned = transaction.totalPointsEarned ?? default,
                    PointRedeemed = transaction.totalPointsRedeemed ?? default,
                    Price = price,
                    TransactionHistoryDetails = transaction.rewardTransactionDetails.Select(detail =>
                        new TransactionHistoryDetail { Name = detail.productDescription, Price = detail.price ?? default }).ToList()
                };
            }).ToList();
        }
    }
}
