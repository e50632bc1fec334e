/*
 * Validates voucher data that has been scanned or passed in, and later settles accepted
 * redemptions against a remote balance service. IsValid accepts either a 12-character code,
 * resolved through a cached detailed voucher, or a JSON payload. It runs the Maxed, expiry,
 * duplicate and recent-use checks and records an accepted redemption in the local EvoucherDatabase
 * as pending. ValidateOnCloud and RetryValidateOnCloud then send remove-balance requests for
 * pending rows and set BalanceUpdated on success, or store the error message on failure.
 * LastUpdate is saved to preferences after each GetAll or GetFiltered refresh and restored in the
 * constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Evvoto.Mobile.Core.Interfaces;
using Evvoto.Mobile.Core.Models;
using Evvoto.Mobile.Core.Models.Api;
using ReactiveUI;
using Splat;
using Xamarin.Essentials;
using Newtonsoft.Json;
using Evvoto.Chupacabra;
using Evvoto.Chupacabra.Models.Request;

namespace Evvoto.Mobile.Core.Services
{
    public class EvoucherAdminService : ReactiveObject, IEvoucherAdminService
    {
        #region Fields

        private readonly ICacheService _cacheService;
        private readonly IChupacabraService _chupacabraService;
        private readonly IAppCenterService _appCenterService;

        public EvoucherDatabase _database { get; }
        /// <summary>
        /// Resolved from the service locator on every access rather than once, so a registration
        /// made after construction is still picked up.
        /// </summary>
        private IFeatureEvoucherAdminGetAll _getAll => Locator.Current.GetService<IFeatureEvoucherAdminGetAll>();
        private IFeatureEvoucherAdminGetFiltered _getFiltered => Locator.Current.GetService<IFeatureEvoucherAdminGetFiltered>();
        #endregion

        #region Properties

        public DateTimeOffset LastUpdate { get; set; }
        public EvoucherValidation LastValidation { get; set; }
        public bool InitialLoad { get; set; } = true;

        #endregion


        #region Constructors

        /// <summary>
        /// Parameters left null are resolved from the service locator.
        /// </summary>
        public EvoucherAdminService(ICacheService cacheService = null,
            IChupacabraService chupacabraService = null,
            IAppCenterService appCenterService = null)
        {
            _cacheService = cacheService ?? Locator.Current.GetService<ICacheService>();
            _chupacabraService = chupacabraService ?? Locator.Current.GetService<IChupacabraService>();
            _appCenterService = appCenterService ?? Locator.Current.GetService<IAppCenterService>();
            _database = new EvoucherDatabase();

            // Restores the refresh time saved by GetAll or GetFiltered; a missing or unparsable
            // value leaves LastUpdate at its default.
            string lastUpdate = Preferences.Get("EvoucherAdminLastUpdate", "");

            if (!string.IsNullOrEmpty(lastUpdate))
            {
                if (DateTimeOffset.TryParse(lastUpdate, out var lastUpdateTime))
                {
                    LastUpdate = lastUpdateTime;
                }
            }
        }

        public async Task GetAll()
        {
            await _getAll.Execute();
            LastUpdate = DateTimeOffset.UtcNow;
            // Written with the default ToString format and read back with TryParse, both under the
            // current culture.
            Preferences.Set("EvoucherAdminLastUpdate", LastUpdate.ToString());
        }

        public async Task GetFiltered()
        {
            await _getFiltered.Execute();
            LastUpdate = DateTimeOffset.UtcNow;
            Preferences.Set("EvoucherAdminLastUpdate", LastUpdate.ToString());
        }
        #endregion


        #region ValidateEvoucher

        public EvoucherValidation IsValid(string data)
        {
            var evData = new EvoucherData();
            // The branch is chosen by length alone: exactly 12 characters is a code looked up in
            // the cache, 30 or more is a JSON EvoucherData payload, and anything else is Invalid.
            if (data.Length == 12) //Scanned
            {
                // Only vouchers already cached under the admin key for this code can pass; an
                // uncached code is Invalid.
                var evoucherAdminDetailed = _cacheService.Get<ApiEvoucherAdminDetailed>(CacheKeys.AdminEmailEvoucher(data));
                if (evoucherAdminDetailed == null)
                {
                    LastValidation = EvoucherValidation.Invalid;
                    return LastValidation;
                }

                if (evoucherAdminDetailed.cardDetails == null)
                {
                    LastValidation = EvoucherValidation.Invalid;
                    return LastValidation;
                }

                evData = evoucherAdminDetailed.ToScannedEvoucher();

                // Remaining tickets are the card balance divided by the unit price and truncated,
                // so amount 25 with unitPrice 10 gives 2; a missing unit price is read as 0.
                evData.TicketsRemaining = (int)(evoucherAdminDetailed.cardDetails.amount / evoucherAdminDetailed.evoucher.unitPrice.GetValueOrDefault());
                evData.UnitPrice = evoucherAdminDetailed.evoucher.unitPrice.GetValueOrDefault();

            }
            else if (data.Length >= 30)
            {
                evData = JsonConvert.DeserializeObject<EvoucherData>(data);
            }
            else
            {
                LastValidation = EvoucherValidation.Invalid;
                return LastValidation;
            }


            // Each check returns on the first failure and sets LastValidation, so a voucher with
            // no tickets reports Maxed even if it is also expired.
            if (evData.TicketsRemaining == 0)
            {
                LastValidation = EvoucherValidation.Maxed;
                return LastValidation;
            }

            // Data whose CreatedAt is more than five minutes old is Expired; for example, data
            // created at 10:00 and checked at 10:06 fails here.
            if (DateTimeOffset.UtcNow.Subtract(evData.CreatedAt) > TimeSpan.FromMinutes(5))
            {
                LastValidation = EvoucherValidation.Expired;
                return LastValidation;
            }

            // A voucher id already recorded for this card is also reported as Expired, which stops
            // the same voucher being accepted twice.
            if (_database.GetByIds(evData.Id, evData.UserCardId) != null)
            {
                LastValidation = EvoucherValidation.Expired;
                return LastValidation;
            }

            // Fetched before the save below, so the list leaves out the voucher being validated
            // now.
            var all = _database.GetByCardId(evData.UserCardId);

            if(all.Any())
            {
                // Last() takes the final row in the query's return order; no ordering by UpdatedAt
                // is applied.
                var item = all.Last();

                // A card used within the last two minutes is refused; for example, a row updated
                // at 10:00:30 blocks a new scan at 10:02:00.
                if (item != null && DateTime.UtcNow - item.UpdatedAt < new TimeSpan(0, 2, 0))
                {
                    LastValidation = EvoucherValidation.RecentlyUpdated;
                    return LastValidation;
                }
            }

            // The redemption is stored before credit is checked, so even a Maxed result leaves a
            // pending row to settle.
            if (!_database.Save(evData.ToDatabase()))
            {
                LastValidation = EvoucherValidation.Failed;
                return LastValidation;
            }

            // HasCredit compares this card's unsettled redemptions, not counting this one, with
            // the tickets remaining.
            LastValidation = HasCredit(all, evData.UnitPrice, evData.TicketsRemaining) ? EvoucherValidation.Valid : EvoucherValidation.Maxed;

            return  LastValidation;
        }

        public bool HasPending()
        {
            return _database.HasPending();
        }

        /// <summary>
        /// Sends only the first pending row and returns whether pending rows remain afterwards, or
        /// false when there were none.
        /// </summary>
        public async Task<bool> ValidateOnCloud()
        {
            var pendings = _database.GetPending();

            if (!pendings.Any()) return false;

            var pending = pendings.FirstOrDefault();

            // A row that already holds an error message is not sent again here, and
            // RetryValidateOnCloud skips such rows too.
            if (!string.IsNullOrWhiteSpace(pending.AttemptErrorMessage)) return false;

            PostRemoveBalance request = new PostRemoveBalance()
            {
                amount = pending.UnitPrice,
                channelId = Locator.Current.GetService<IAppConfig>().ChannelId,
                reason = "TICKET REDEEMED",
                siteId = Locator.Current.GetService<IUserService>().SiteId,
                userId = pending.UserId
            };


            var data = await _chupacabraService.RemoveBalance(request, pending.UserCardId, CancellationToken.Token);
            ApiBalanceRemoved info = null;
            Models.APIError error = new Models.APIError();

            try
            {
                // The response is parsed as both the success shape and the error shape;
                // IsErrorResponse decides which one applies.
                info = JsonConvert.DeserializeObject<ApiBalanceRemoved>(data);
                error = JsonConvert.DeserializeObject<APIError>(data);

                if (IsErrorResponse(error))
                {
                    pending.AttemptErrorMessage = error.message;

                    _database.Save(pending);
                    return _database.HasPending();
                }
            }
            catch (Exception ex)
            {
                _appCenterService.GenerateReport(ex);
                return _database.HasPending();
            }


            // If the success shape deserializes to null, as with an empty response, the row stays
            // pending.
            if (info is null) return _database.HasPending();

            // Setting BalanceUpdated removes the row from GetPending and HasPending.
            pending.BalanceUpdated = true;
            _database.Save(pending);

            return _database.HasPending();
        }

        public async Task<bool> RetryValidateOnCloud()
        {
            var pendings = _database.GetPending();

            if (!pendings.Any()) return false;

            // Works through every pending row; each failure is recorded or reported and the loop
            // moves on, so one bad response doesn't stop the rest.
            for (int i = 0; i < pendings.Count(); i++)
            {
                EvoucherItem pending = pendings[i];

                if (string.IsNullOrWhiteSpace(pending.AttemptErrorMessage))
                {
                    // Unlike ValidateOnCloud, this request also carries the row's TransactionId as
                    // code.
                    PostRemoveBalance request = new PostRemoveBalance()
                    {
                        amount = pending.UnitPrice,
                        channelId = Locator.Current.GetService<IAppConfig>().ChannelId,
                        reason = "TICKET REDEEMED",
                        siteId = Locator.Current.GetService<IUserService>().SiteId,
                        userId = pending.UserId,
                        code = pending.TransactionId
                    };


                    var data = await _chupacabraService.RemoveBalance(request, pending.UserCardId, CancellationToken.Token);
                    ApiBalanceRemoved info = null;
                    Models.APIError error = new Models.APIError();

                    try
                    {
                        info = JsonConvert.DeserializeObject<ApiBalanceRemoved>(data);
                        error = JsonConvert.DeserializeObject<APIError>(data);

                        if (IsErrorResponse(error))
                        {
                            pending.AttemptErrorMessage = error.message;

                            _database.Save(pending);
                            continue;
                        }
                    }
                    catch (Exception ex)
                    {
                        _appCenterService.GenerateReport(ex);
                        continue;
                    }


                    if (info is null) continue;

                    pending.BalanceUpdated = true;
                    _database.Save(pending);

                }
            }
            // Returns true whenever at least one row was pending at the start, however many
            // succeeded.
            return true;
        }

        /// <summary>
        /// Passes when the unsettled count is at most the tickets remaining: 2 unsettled with 3
        /// remaining gives true, and 4 with 3 gives false.
        /// </summary>
        private bool HasCredit(List<EvoucherItem> items, decimal unitPrice, int remaining)
        {
            var count = items.Count(x => !x.BalanceUpdated);
            
            if(count == 0 && remaining > 0)
                return true;

            return count <= remaining;
        }
        #endregion

        public string GetPendingJson() {
            // Serializes all pending rows, including ones that hold an error message, to a JSON
            // array.
            return JsonConvert.SerializeObject(_database.GetPending());
        }

        public int GetPendingCount() {
            return _database.GetPending().Count();
        }

        private bool IsErrorResponse(Models.APIError response)
        {
            // Both fields must be non-blank, so a success response parsed as APIError leaves them
            // empty and is not treated as an error.
            return !string.IsNullOrWhiteSpace(response.code) && !string.IsNullOrWhiteSpace(response.message);
        }

        public void Delete(string id)
        {
            _database.Delete(id);
        }
    }
}
