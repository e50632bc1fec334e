using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DynamicData;
using Evvoto.Mobile.Core.Models;
using Evvoto.Mobile.Core.Models.Api;
using ReactiveUI;

namespace Evvoto.Mobile.Core.Interfaces
{
    /// <summary>
    /// Observed with WhenAnyValue, so it raises property changes.
    /// </summary>
    public interface IBasketService : IReactiveObject
    {
        SourceCache<BasketProduct, string> Products { get; }

        SourceCache<ApiFavouriteProduct, int> Favourites { get; }

        ApiOrderVerify OrderVerify { get; }

        ApiMultipleOrderVerify MultipleOrderVerify { get; }

        ApiOrderPayResult OrderPayResult { get; }

        ApiPaidOrder PaidOrder { get; }

        ApiMultiplePaidOrder MultiplePaidOrder { get; }

        ApiUserAddress DeliveryAddress { get; }

        List<ApiPromotionEnquiry> PromotionEnquiries { get; }

        string PreferredTime { get; }

        DateTime PreferredTimeObject { get; }

        int DeliveryLocation { get; }

        string DeliveryLocationName { get; }

        decimal DeliveryLocationAutomaticCharge { get; }

        decimal DeliveryLocationMinimumCharge { get; }

        int VatType { get; }

        string SpecialInstructions { get; }

        PaymentType PaymentType { get; }

        Task Load();

        void Add(BasketProduct product);

        void Remove(string id);

        void Clear();

        void SetPreferredTime(DateTime time);

        Task<int> GetPoints();

        Task<List<ApiPromotionEnquiry>> GetPromotionEnquiry();

        Task Verify(PaymentType paymentType, DateTime? selected = null);

        Task VerifyMany(PaymentType paymentType);

        void SetPayResult(ApiOrderPayResult result);

        Task Confirm(string extraInfo = " ");

        Task ConfirmMultiple(string extraInfo = " ");

        Task<bool> IsSlotAvailable(DateTime dateTime);

        Task<int> GetMaxItems();

        void SetDeliveryLocation(int id);

        void SetDeliveryLocationName(string name);

        void SetDeliveryLocationAutomaticCharge(decimal charge);

        void SetDeliveryLocationMinimumCharge(decimal charge);

        void SetDeliveryAddress(ApiUserAddress address);

        void SetVatType(int id);

        void SetSpecialInstructions(string instructions);

        Task GetFavourites();

        Task AddFavourite(int productId, List<int> productOptionIds);

        Task RemoveFavourite(int productId);

        bool IsInFavourites(int productId);
    }

    /// <summary>
    /// Observed with WhenAnyValue, so it raises property changes.
    /// </summary>
    public interface IOrderService : IReactiveObject
    {
        ApiOrder Selected { get; }

        bool CleanStack { get; }

        Task<List<ApiOrder>> YourOrders();

        void Select(ApiOrder selected, bool cleanStack = false);
    }

    /// <summary>
    /// Observed with WhenAnyValue, so it raises property changes.
    /// </summary>
    public interface ISiteService : IReactiveObject
    {
        SourceCache<ApiMenuCategory, int> Categories { get; }

        SourceCache<ApiMenuCategoryDetailed, int> DetailedCategories { get; }

        ApiMenuProduct SelectedProduct { get; }

        DateTime OrderDate { get; }

        int DeliveryOption { get; }

        DateTime SelectedMenuDate { get; }

        DateTime SelectedDeliveryDate { get; }

        ApiMenuCategory InitialDeliveryCategory { get; }

        int MenuId { get; }

        List<DateTime> OrderSlots { get; }

        Task<IEnumerable<ApiSite>> GetAll();

        Task<ApiSite> GetCurrent();

        Task GetMenu(DateTime time = default);

        Task<List<ApiMenu>> GetChangedMenu(DateTime time);

        void SetSelectedProduct(int categoryId, int productId, string description, DateTime orderDate = default);

        Task<List<ApiDeliveryLocation>> GetDeliveryLocations(int siteId);

        Task<IEnumerable<ApiVatType>> GetVatTypes();

        void SetSelectedDeliveryDate(DateTime deliveryDate);

        Task GetDetailedMenuCategories(int menuId);

        void SetInitialDeliveryCategory(int categoryId);

        void SetSelectedMenuDate(DateTime deliveryDate);
    }

    public interface ILocationService
    {
        Task<IEnumerable<ApiLocation>> GetAll();

        Task<ApiLocation> Get(int locationId);
    }

    public interface ILocationsService
    {
    }

    public interface IProductService
    {
        /// <summary>The allergens and nutrients the site records, once Init has loaded them.</summary>
        List<Models.Product.AllergenItem> Allergens { get; }

        List<Models.Product.NutritionItem> Nutritions { get; }

        Task<List<ApiAllergen>> GetAllergen(int productId);

        Task<List<ApiNutrition>> GetNutrition(int productId);

        Task Init();
    }

    public interface IOffersService
    {
        IObservable<List<Offer>> GetAndFetch();
    }
}
