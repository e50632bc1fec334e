/*
 * Loads a card's transaction history, with a cache in front of the feature call. With no cached
 * history it fetches the last twelve months; otherwise it fetches only from the last recorded
 * request date to today and merges the result into the cached history. Each call stores the
 * request time in preferences and writes the history back to the cache as JSON, both keyed by the
 * user's card id.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using ReactiveUI;
using Splat;
using Evvoto.Mobile.Core.Interfaces;
using Evvoto.Mobile.Core.Interfaces.Features;
using Evvoto.Mobile.Core.Models.Api;

namespace Evvoto.Mobile.Core.Services
{
    public class TransactionHistoryService : ReactiveObject, ITransactionHistoryService
    {
        private readonly ICacheService _cacheService;
        private readonly IUserService _userService;
        private readonly IPreferencesService _preferencesService;

        IFeatureUserGetTransactionHistory Get => Locator.Current.GetService<IFeatureUserGetTransactionHistory>();

        public ApiTransactions Transactions { get; set; }


        /// <summary>
        /// Dependencies not passed in are resolved from the Splat locator.
        /// </summary>
        public TransactionHistoryService(ICacheService cacheService = null, IUserService userService = null, IPreferencesService preferencesService = null)
        {
            _cacheService = cacheService ?? Locator.Current.GetService<ICacheService>();
            _userService = userService ?? Locator.Current.GetService<IUserService>();
            _preferencesService = preferencesService ?? Locator.Current.GetService<IPreferencesService>();
        }

        public async Task<ApiTransactions> Load()
        {
            Transactions = _cacheService.Get<ApiTransactions>(CacheKeys.UserTransactionHistory(_userService.CardId));

            if (Transactions == default)
            {
                Transactions = await Get.Execute(_userService.CardId, DateTime.Now.AddMonths(-12).ToString("yyyMMdd"), DateTime.Now.ToString("yyyyMMdd"));
                // The request time is stored here, so the next Load asks only for transactions
                // since this moment.
                _preferencesService.Set(CacheKeys.UserTransactionHistoryLastUpdate(_userService.CardId), DateTime.Now.ToString());
                _cacheService.Set(CacheKeys.UserTransactionHistory(_userService.CardId), JsonConvert.SerializeObject(Transactions));
                return Transactions;
            }

            var endDate = DateTime.Now.ToString("yyyMMdd");
            var startDate = LastRequest().ToString("yyyMMdd");

            // The start date keeps only the day of the last request, so that day is fetched again
            // and overlapping entries have to be de-duplicated below.
            var newtransactions2 = await Get.Execute(_userService.CardId, startDate, endDate);

            _preferencesService.Set(CacheKeys.UserTransactionHistoryLastUpdate(_userService.CardId), DateTime.Now.ToString());

            if (Transactions == null)
            {
                Transactions = newtransactions2;
            }
            else
            {
                // When the cached rewards are null, the new list is unioned with itself, which
                // only removes duplicate ids. Union keeps first occurrences, so cached ids 1 and 2
                // plus fetched ids 2 and 3 give 1, 2, 3, with the cached copy of 2.
                if (newtransactions2.rewardTransactions != null && newtransactions2.rewardTransactions.Any())
                {
                    // Reward transactions are de-duplicated by transaction id. The adjustments have
                    // no type of their own, so they are de-duplicated by their JSON.
                    Transactions.rewardTransactions = (Transactions.rewardTransactions ?? newtransactions2.rewardTransactions).Union(newtransactions2.rewardTransactions, ApiRewardTransaction.RewardTransactionIdComparer).ToList();
                }

                if (newtransactions2.cardBalanceAdjustments != null && newtransactions2.cardBalanceAdjustments.Any())
                {
                    // Adjustments that match in every serialized field collapse to one, and the
                    // cached copy is kept; a fetched list that is empty or null leaves the cached
                    // list as it is.
                    Transactions.cardBalanceAdjustments = (Transactions.cardBalanceAdjustments ?? newtransactions2.cardBalanceAdjustments).Concat(newtransactions2.cardBalanceAdjustments).GroupBy(x => JsonConvert.SerializeObject(x)).Select(x => x.First()).ToArray();
                }

                if (newtransactions2.cardPointsAdjustments != null && newtransactions2.cardPointsAdjustments.Any())
                {
                    Transactions.cardPointsAdjustments = (Transactions.cardPointsAdjustments ?? newtransactions2.cardPointsAdjustments).Concat(newtransactions2.cardPointsAdjustments).GroupBy(x => JsonConvert.SerializeObject(x)).Select(x => x.First()).ToList();
                }

            }

            _cacheService.Set(CacheKeys.UserTransactionHistory(_userService.CardId), JsonConvert.SerializeObject(Transactions));

            return Transactions;
        }

        /// <summary>
        /// Gives the start of the incremental window; with the default value, the next fetch covers
        /// everything from DateTime's earliest date.
        /// </summary>
        private DateTime LastRequest()
        {
            var lastUpdate = _preferencesService.Get(CacheKeys.UserTransactionHistoryLastUpdate(_userService.CardId), "");

            if (!string.IsNullOrEmpty(lastUpdate) && DateTime.TryParse(lastUpdate, out var lastRequest))
            {
                return lastRequest;
            }

            // An empty stored value, or one that does not parse (saved under another culture),
            // yields DateTime's default value instead of throwing.
            return new DateTime();
        }


    }
}
