/*
 * Supplies an offer filter that accepts every offer, ignoring the location and number passed in.
 */
using System;
using Evvoto.Mobile.Core.Interfaces.Features;
using Evvoto.Mobile.Core.Models;
using Evvoto.Mobile.Core.Models.Api;

namespace Evvoto.Mobile.Core.Features
{
    public class FeatureOfferFilter : IFeatureOfferFilter
    {
        public Func<Offer, bool> OffersFilter((ApiLocation, int) values)
            => offer => true;
    }
}
