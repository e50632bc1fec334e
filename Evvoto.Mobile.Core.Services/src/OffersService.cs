/*
 * Keeps the app's offer data and a count of available offers, and fetches offers through feature
 * objects resolved from Splat's locator. GetAll runs three reward lookups one after another and
 * passes all three results to the location-offers feature. UpdateOffers merges an incoming batch
 * into the observable Offers list under a lock. It clears the list when the batch is empty, and
 * otherwise adds or replaces items matched by OfferId.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Evvoto.Mobile.Core.Interfaces;
using Evvoto.Mobile.Core.Interfaces.Features;
using Evvoto.Mobile.Core.Models;
using Evvoto.Mobile.Core.Models.Api;
using Evvoto.Mobile.Core.Services.Base;
using DynamicData;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Splat;

namespace Evvoto.Mobile.Core.Services
{
    public class OffersService : CancellableService, IOffersService
    {
        /// <summary>
        /// Static, so every OffersService instance shares one lock around changes to its Offers
        /// list.
        /// </summary>
        private static readonly object Locker = new object();
        
        /// <summary>
        /// Each feature property asks the locator again on every access instead of caching the
        /// result, so a later registration takes effect on the next call.
        /// </summary>
        private IFeatureOfferGetMobileRewards _getMobileRewards => Locator.Current.GetService<IFeatureOfferGetMobileRewards>();
        private IFeatureOfferGetRewardsByCard _getRewardsByCard => Locator.Current.GetService<IFeatureOfferGetRewardsByCard>();
        private IFeatureOfferGetActiveRewards _getActiveRewards => Locator.Current.GetService<IFeatureOfferGetActiveRewards>();
        private IFeatureOfferGetOffersByLocation _getAll => Locator.Current.GetService<IFeatureOfferGetOffersByLocation>();
        private IFeatureOfferGetAndFetchAll _getAndFetch => Locator.Current.GetService<IFeatureOfferGetAndFetchAll>();
        private IFeatureOfferGetHomeOffer _getHomeOffer => Locator.Current.GetService<IFeatureOfferGetHomeOffer>();

        /// <summary>
        /// Change notifications for this property come from the ReactiveUI.Fody weaving, and it can
        /// be set only through SetAvailableOffers.
        /// </summary>
        [Reactive] public int AvailableOffers { get; private set; }
        /// <summary>
        /// DynamicData source list that subscribers observe. It is created once in the constructor
        /// and only changed in place.
        /// </summary>
        public SourceList<Offer> Offers { get; }

        public OffersService() : base(null)
        {
            Offers = new SourceList<Offer>();
        }

        /// <summary>
        /// The three awaits run in order, so the total time is the sum of the three calls. An
        /// exception in any of them ends the method before the location lookup runs.
        /// </summary>
        public async Task<List<Offer>> GetAll()
        {
            var rewards = await _getMobileRewards.Execute();
            var cardRewards = await _getRewardsByCard.Execute();
            var activeRewards = await _getActiveRewards.Execute();
            
            return await _getAll.Execute(rewards, cardRewards, activeRewards);
        }

        public IObservable<List<Offer>> GetAndFetch()
        {
            return _getAndFetch.Execute();
        }

        public void UpdateOffers(IEnumerable<Offer> offers)
        {
            lock (Locker)
            {                
                // A null or empty batch empties the list, so callers can pass null to reset it.
                if(offers == null || !offers.Any())
                {
                    Offers.Clear();
                    return;
                }
                
                // When the sizes differ the list is rebuilt from scratch. For example, 3 stored
                // and 2 incoming clears the list, and CheckOffers then adds both. When the sizes
                // match, items are updated in place.
                if(offers.Count() != Offers.Count)
                {
                    Offers.Clear();
                }
                
                CheckOffers(offers);
            }
        }


        [Obsolete("This method is used for support Legacy code")]
        private void CheckOffers(IEnumerable<Offer> offers)
        {
            foreach (var offer in offers)
            {
                // Offers are matched only by OfferId equality, so an incoming offer whose id is
                // already stored replaces that item instead of adding a duplicate.
                var old = Offers.Items.FirstOrDefault(x => x.OfferId.Equals(offer.OfferId));
            
                if(old == null)
                {           
                    Offers.Add(offer);
                    continue;
                }
                
                // Replace puts the new object in the old one's position, so the list order stays
                // the same.
                Offers.Replace(old, offer);
            }
        }

        public async Task<int> GetHomeOffer()
        {
            return await _getHomeOffer.Execute();
        }

        public void SetAvailableOffers(int offers)
        {
            AvailableOffers = offers;
        }
    }
}
