/*
 * Builds an offer filter from a location and a number. With no location every offer passes;
 * otherwise only offers listing that location's id pass. The number is not used.
 */
using System;
using Evvoto.Mobile.Core.Interfaces.Features;
using Evvoto.Mobile.Core.Models;
using Evvoto.Mobile.Core.Models.Api;

namespace Evvoto.Mobile.Core.Features
{
    public class FeatureOfferFilterByLocationAndSite : IFeatureOfferFilter
    {
        public Func<Offer, bool> OffersFilter((ApiLocation, int) values)
        {
            if (values.Item1 == null) return offer => true;
            return offer => offer.Locations.Contains(values.Item1.locationId);
        }
    }
}
