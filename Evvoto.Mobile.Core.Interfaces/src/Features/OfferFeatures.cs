using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Evvoto.Mobile.Core.Models;
using Evvoto.Mobile.Core.Models.Api;

namespace Evvoto.Mobile.Core.Interfaces.Features
{
    public interface IFeatureOfferGetAndFetchAll
    {
        IObservable<List<Offer>> Execute();
    }

    public interface IFeatureOfferGetMobileRewards
    {
        Task<List<ApiReward>> Execute();
    }

    public interface IFeatureOfferGetRewardsByCard
    {
        Task<List<ApiCardReward>> Execute();
    }

    public interface IFeatureOfferGetActiveRewards
    {
        Task<List<ApiCardReward>> Execute();
    }

    public interface IFeatureOfferGetOffersByLocation
    {
        Task<List<Offer>> Execute(List<ApiReward> rewards, List<ApiCardReward> cardRewards, List<ApiCardReward> activeRewards);
    }

    public interface IFeatureOfferGetHomeOffer
    {
        Task<int> Execute();
    }

    public interface IFeatureOfferFilter
    {
        Func<Offer, bool> OffersFilter((ApiLocation, int) values);
    }
}
