/*
 * Holds the state of an evoucher purchase and the user's own evouchers, and fetches each piece
 * through feature objects taken from the Splat locator. Load fills MyEvouchers and the Availables
 * cache, and it saves the connection time in Preferences. The purchase runs in order: SelectById
 * picks an available evoucher, New creates the purchase from Selected, SetPayResult stores the
 * payment, and Complete finishes the transaction from those two values. ClearPurchase and
 * ClearFailedOrder reset that state. NeedUpdate starts true, is set again after a successful
 * Complete, and is cleared only by UpdateMyEvouchers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Evvoto.Mobile.Core.Interfaces;
using Evvoto.Mobile.Core.Models;
using Evvoto.Mobile.Core.Models.Api;
using DynamicData;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Splat;
using Xamarin.Essentials;

namespace Evvoto.Mobile.Core.Services
{
    public class EvoucherService : ReactiveObject, IEvoucherService
    {
        private readonly IUserService _userService;

        /// <summary>
        /// Each feature property asks the locator again on every access, so the service uses
        /// whatever registration is current when a call is made.
        /// </summary>
        private IFeatureEvoucherMyEvouchersLoad _load => Locator.Current.GetService<IFeatureEvoucherMyEvouchersLoad>();

        private IFeatureEvoucherGetAvailable _getAvailable => Locator.Current.GetService<IFeatureEvoucherGetAvailable>();

        private IFeatureEvoucherNew _new => Locator.Current.GetService<IFeatureEvoucherNew>();

        private IFeatureEvoucherCompleteTransaction _complete => Locator.Current.GetService<IFeatureEvoucherCompleteTransaction>();

        private IFeatureEvoucherMyEvouchers _myEvouchers => Locator.Current.GetService<IFeatureEvoucherMyEvouchers>();

        private IFeatureEvoucherMyEvouchersUpdate _myEvouchersUpdate => Locator.Current.GetService<IFeatureEvoucherMyEvouchersUpdate>();

        public SourceCache<ApiEvoucher, int> Availables { get; set; }

        public ApiEvoucher Selected { get; set; }

        public ApiEvoucherNew EvoucherNew { get; set; }

        public List<ApiEvoucherUserDetails> MyEvouchers { get; set; }

        [Reactive] public ApiOrderPayResult OrderPayResult { get; set; }

        [Reactive] public ApiEvoucherUserDetails MyEvoucher { get; set; }

        public DateTimeOffset LastConnection { get; set; }

        [Reactive] public bool NeedUpdate { get; set; }

        public EvoucherService(
            IUserService userService = null)
        {
            _userService = userService ?? Locator.Current.GetService<IUserService>();
            // The cache is keyed by cardTypeId, so AddOrUpdate replaces an existing entry with the
            // same card type instead of duplicating it.
            Availables = new SourceCache<ApiEvoucher, int>(v => v.cardTypeId);
            MyEvouchers = new List<ApiEvoucherUserDetails>();

            // The last connection time survives restarts through Preferences; an empty value, or
            // one that does not parse (saved under another culture), leaves LastConnection at its
            // default.
            var lastConnectString = Preferences.Get("EvoucherLastConnection", "");
            if (!string.IsNullOrEmpty(lastConnectString))
            {
                if (DateTimeOffset.TryParse(lastConnectString, out var lastConnection))
                {
                    LastConnection = lastConnection;
                }
            }

             NeedUpdate = true;
            _userService.UserLogOut += UserServiceOnUserLogOut;
        }

        public async Task Load()
        {
            MyEvouchers = _load.Execute();
            LastConnection = DateTimeOffset.UtcNow;
            Preferences.Set("EvoucherLastConnection", LastConnection.ToString());
            
            // The available evouchers are fetched after MyEvouchers is refreshed. A null result
            // leaves the existing cache untouched.
            var evouchers = await _getAvailable.Execute();
            if (evouchers == null)
                return;

            Availables.AddOrUpdate(evouchers);
        }

        public async Task UpdateMyEvouchers()
        {
            MyEvouchers = await _myEvouchersUpdate.Execute();
            NeedUpdate = false;
        }

        public List<ApiEvoucher> GetAll()
        {
            return Availables.Items.ToList();
        }

        public void SelectById(int id)
        {
            // Availables is rebuilt here if it was set to null through its public setter, so the
            // count check below cannot fail on a null cache.
            if (Availables == null)
            {
                Availables = new SourceCache<ApiEvoucher, int>(a => a.cardTypeId);
            }

            if (Availables.Count == 0)
            {
                // Load runs only when the cache is empty, so a filled cache is not refreshed here.
                // If no card type matches the id, Selected becomes null.
                Load().Await();
            }

            Selected = Availables.Items.FirstOrDefault(x => x.cardTypeId.Equals(id));
        }

        public async Task New()
        {
            // This needs Selected to be set by SelectById first.
            EvoucherNew = await _new.Execute(Selected);
        }

        public void SetPayResult(ApiOrderPayResult result)
        {
            OrderPayResult = result;
        }

        public async Task<bool> Complete()
        {
            // This uses the payment stored by SetPayResult and the purchase made by New. On
            // failure, MyEvouchers and NeedUpdate keep their previous values.
            var transaction = await _complete.Execute(OrderPayResult, EvoucherNew);
            if (transaction)
            {
                MyEvouchers = _myEvouchers.Execute();
                NeedUpdate = true;
            }

            return transaction;
        }

        public void ClearPurchase()
        {
            Selected = null;
            EvoucherNew = null;
            OrderPayResult = null;
        }

        public void SelectMyEvoucher(ApiEvoucherUserDetails selected)
        {
            MyEvoucher = selected;
        }

        private void UserServiceOnUserLogOut(object sender, EventArgs e)
        {
            // Logout swaps in new empty collections, so the next SelectById finds Availables empty
            // and loads it again.
            Availables = new SourceCache<ApiEvoucher, int>(v => v.cardTypeId);
            MyEvouchers = new List<ApiEvoucherUserDetails>();
        }

        public void ClearFailedOrder()
        {
            OrderPayResult = null;
        }
    }
}
