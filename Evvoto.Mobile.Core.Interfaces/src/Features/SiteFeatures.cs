using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Evvoto.Mobile.Core.Models.Api;
using Evvoto.Mobile.Core.Models.Product;

namespace Evvoto.Mobile.Core.Interfaces.Features
{
    public interface IFeatureSiteGetAll
    {
        Task<IEnumerable<ApiSite>> Execute();
    }

    public interface IFeatureSiteGetCurrent
    {
        Task<ApiSite> Execute();
    }

    public interface IFeatureSiteGetSlots
    {
        List<DateTime> Execute(ApiSite site, int minWaitTime);
    }

    public interface IFeatureGetSiteDisplayTimes
    {
    }

    public interface IFeatureSiteGetMenu
    {
        Task<List<ApiMenu>> Execute(DateTime time = default);
    }

    public interface IFeatureSiteGetMenuCategoryByMenu
    {
        Task<List<ApiMenuCategoryDetailed>> Execute(int menuId);
    }

    public interface IFeatureSiteGetMenuCategoryTimes
    {
    }

    public interface IFeatureSiteGetDeliveryLocations
    {
        Task<IEnumerable<ApiDeliveryLocation>> Execute();
    }

    public interface IFeatureSiteGetDeliveryOptions
    {
        Task<List<ApiDeliveryOptions>> Execute();
    }

    public interface IFeatureSiteGetVatTypes
    {
        Task<IEnumerable<ApiVatType>> Execute();
    }

    public interface IFeatureSiteAllergenInformation
    {
        Task<List<AllergenItem>> Execute();
    }

    public interface IFeatureSiteNutritionInformation
    {
        Task<List<NutritionItem>> Execute();
    }

    public interface IFeatureProductAllergenInformation
    {
        Task<List<ApiAllergen>> Execute(int productId);
    }

    public interface IFeatureProductNutritionalInformation
    {
        Task<List<ApiNutrition>> Execute(int productId);
    }
}
