using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DynamicData;
using Evvoto.Mobile.Core.Models;
using Evvoto.Mobile.Core.Models.Api;

namespace Evvoto.Mobile.Core.Interfaces
{
    public interface IBasketFeatures
    {
        IFeatureBasketLoad Load { get; }

        IFeatureBasketAdd Add { get; }

        IFeatureBasketRemove Remove { get; }

        IFeatureBasketGetPoints GetPoints { get; }

        IFeatureBasketGetPromotionEnquiry GetPromotionEnquiry { get; }

        IFeatureBasketVerify Verify { get; }

        IFeatureBasketVerifyMany VerifyMany { get; }

        IFeatureBasketConfirmOrder Confirm { get; }

        IFeatureBasketConfirmMultipleOrders ConfirmMultiple { get; }

        IFeatureBasketPayFreeOrder PayFree { get; }

        IFeatureBasketPayPointsOrder PayPoints { get; }

        IFeatureBasketPayCostCode PayCostCode { get; }

        IFeatureBasketPayBalanceOrder PayBalance { get; }

        IFeatureBasketMultiplePayFreeOrder PayMultipleFree { get; }

        IFeatureBasketMultiplePayPointsOrder PayMultiplePoints { get; }

        IFeatureBasketMultiplePayBalanceOrder PayMultipleBalance { get; }

        IFeatureBasketClear Clear { get; }

        IFeatureBasketPostPromotionTransaction PostPromotionTransaction { get; }

        IFeatureBasketIsTimeSlotAvailable IsSlotAvailable { get; }

        IFeatureBasketFirsSlotAvailable GetFirstSlotAvailable { get; }

        IFeatureBasketGetFavourites GetFavourites { get; }

        IFeatureBasketAddFavourite AddFavourite { get; }

        IFeatureBasketRemoveFavourite RemoveFavourite { get; }
    }

    public interface IFeatureBasketLoad
    {
        IEnumerable<BasketProduct> Execute();
    }

    public interface IFeatureBasketAdd
    {
        void Execute(BasketProduct product, SourceCache<BasketProduct, string> products);
    }

    public interface IFeatureBasketRemove
    {
        void Execute(string id, SourceCache<BasketProduct, string> products);
    }

    public interface IFeatureBasketClear
    {
        void Execute(SourceCache<BasketProduct, string> products);
    }

    public interface IFeatureBasketGetPoints
    {
        Task<int> Execute(SourceCache<BasketProduct, string> products);
    }

    public interface IFeatureBasketSetPoints
    {
    }

    public interface IFeatureBasketGetPromotionEnquiry
    {
        Task<List<ApiPromotionEnquiry>> Execute();
    }

    public interface IFeatureBasketVerify
    {
        Task<ApiOrderVerify> Execute(SourceCache<BasketProduct, string> products, DateTime selectedTime);
    }

    public interface IFeatureBasketVerifyMany
    {
        Task<ApiMultipleOrderVerify> Execute(SourceCache<BasketProduct, string> products);
    }

    public interface IFeatureBasketConfirmOrder
    {
        Task<ApiPaidOrder> Execute(ApiOrderPayResult result, ApiOrderVerify verify, string extraInfo = " ");
    }

    public interface IFeatureBasketConfirmMultipleOrders
    {
        Task<ApiMultiplePaidOrder> Execute(ApiOrderPayResult result, ApiMultipleOrderVerify verify, string extraInfo = " ");
    }

    public interface IFeatureBasketPayFreeOrder
    {
        ApiOrderPayResult Execute(ApiOrderVerify verify);
    }

    public interface IFeatureBasketPayPointsOrder
    {
        ApiOrderPayResult Execute(ApiOrderVerify verify);
    }

    public interface IFeatureBasketPayCostCode
    {
        ApiOrderPayResult Execute(ApiOrderVerify verify);
    }

    public interface IFeatureBasketPayBalanceOrder
    {
        ApiOrderPayResult Execute(ApiOrderVerify verify);
    }

    public interface IFeatureBasketMultiplePayFreeOrder
    {
        ApiOrderPayResult Execute(ApiMultipleOrderVerify verify);
    }

    public interface IFeatureBasketMultiplePayPointsOrder
    {
        ApiOrderPayResult Execute(ApiMultipleOrderVerify verify);
    }

    public interface IFeatureBasketMultiplePayBalanceOrder
    {
        ApiOrderPayResult Execute(ApiMultipleOrderVerify verify);
    }

    public interface IFeatureBasketPostPromotionTransaction
    {
        Task Execute(SourceCache<BasketProduct, string> products, ApiPaidOrder paidOrder);

        Task Execute(SourceCache<BasketProduct, string> products, ApiMultiplePaidOrder multiplePaidOrder);
    }

    public interface IFeatureBasketIsTimeSlotAvailable
    {
        Task<bool> Execute(SourceCache<BasketProduct, string> products, DateTime dateTime);
    }

    public interface IFeatureBasketFirsSlotAvailable
    {
        Task<DateTime> Execute(SourceCache<BasketProduct, string> products);
    }

    public interface IFeatureBasketGetFavourites
    {
        Task<List<ApiFavouriteProduct>> Execute();
    }

    public interface IFeatureBasketAddFavourite
    {
        Task<ApiFavouriteProduct> Execute(int productId, List<int> productOptionIds);
    }

    public interface IFeatureBasketUpdateFavourite
    {
        Task<ApiFavouriteProduct> Execute(int productId, List<int> productOptionIds);
    }

    public interface IFeatureBasketRemoveFavourite
    {
        Task Execute(int favouritedProductId);
    }
}
