/*
 * Keeps one user's basket for the current site and carries it through checkout. Products live in a
 * keyed reactive cache, and the work of adding, removing, loading, pricing points, verifying,
 * paying and confirming is handed to a features object read from the service locator. Cached
 * answers such as Points and PromotionEnquiries are reset by Add and Remove, so the next getter
 * call fetches them again. Checkout is Verify or VerifyMany, which store the verify result and,
 * for the payment types they handle, a pay result. Then comes Confirm or ConfirmMultiple, which
 * turn those into a paid order, post promotion transactions and delete the cache entries the order
 * touches.
 */
using Evvoto.Mobile.Core.Interfaces;
using Evvoto.Mobile.Core.Models;
using Evvoto.Mobile.Core.Models.Api;
using DynamicData;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Splat;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;

namespace Evvoto.Mobile.Core.Services
{
    public class BasketService : ReactiveObject, IBasketService
    {
        private readonly ISiteService _siteService;
        private readonly IUserService _userService;
        private readonly ICacheService _cacheService;

        /// <summary>
        /// This is read from the locator on every access, so nothing is held between calls and a
        /// replaced registration is used from the next call on.
        /// </summary>
        private IBasketFeatures _features => Locator.Current.GetService<IBasketFeatures>();

        public SourceCache<BasketProduct, string> Products { get; }

        public SourceCache<ApiFavouriteProduct, int> Favourites { get; }

        /// <summary>
        /// -1 marks the limit as unset. The constructor and Clear both put it back to -1.
        /// </summary>
        [Reactive]
        public int MaxItems { get; set; }

        /// <summary>
        /// -1 marks the value as stale. Only GetPoints recomputes it, and only while it is
        /// negative.
        /// </summary>
        [Reactive]
        public int Points { get; set; }

        [Reactive]
        public ApiOrderVerify OrderVerify { get; set; }

        [Reactive]
        public ApiMultipleOrderVerify MultipleOrderVerify { get; set; }

        [Reactive]
        public ApiOrderPayResult OrderPayResult { get; set; }

        [Reactive]
        public ApiOrderPayResult MultipleOrderPayResult { get; set; }

        [Reactive]
        public ApiPaidOrder PaidOrder { get; set; }

        [Reactive]
        public ApiMultiplePaidOrder MultiplePaidOrder { get; set; }

        [Reactive]
        public ApiUserAddress DeliveryAddress { get; set; }

        /// <summary>
        /// null means not yet fetched. Add, Remove and Clear set it back to null.
        /// </summary>
        public List<ApiPromotionEnquiry> PromotionEnquiries { get; set; }
        public string PreferredTime { get; private set; }

        /// <summary>
        /// This holds the UTC form of the time given to SetPreferredTime, while PreferredTime keeps
        /// the local short time string used to detect a repeat call.
        /// </summary>
        public DateTime PreferredTimeObject { get; private set; }

        public int DeliveryLocation { get; private set; }
        public string DeliveryLocationName { get; private set; }
        public decimal DeliveryLocationAutomaticCharge { get; private set; }
        public decimal DeliveryLocationMinimumCharge { get; private set; }

        public string MinimumCostAlert { get; private set; }

        public int VatType { get; private set; }

        public string SpecialInstructions { get; private set; }
        public PaymentType PaymentType { get; set; }
        public int CostCentreId { get; private set; }

        public BasketService(ISiteService siteService = null, IUserService userService = null, ICacheService cacheService = null)
        {
            _cacheService = cacheService ?? Locator.Current.GetService<ICacheService>();
            Points = -1;
            MaxItems = -1;
            // Keying by Id means AddOrUpdate with an Id already present replaces that product
            // instead of adding a second row.
            Products = new SourceCache<BasketProduct, string>(x => x.Id);
            Favourites = new SourceCache<ApiFavouriteProduct, int>(x => x.productId);
            _siteService = siteService ?? Locator.Current.GetService<ISiteService>();
            _userService = userService ?? Locator.Current.GetService<IUserService>();

            // Every change set on Products lowers MaxItems by the products it adds and raises it
            // by those it removes. For example, with MaxItems 10 and products added one at a time,
            // MaxItems goes 9, 8, 7. Nothing happens while MaxItems is -1 or 0.
            Products
                .Connect()
                .Do(x =>
                {
                    if (MaxItems > 0)
                    {
                        MaxItems -= x.Adds - x.Removes;
                    }
                }).Subscribe();
        }

        /// <summary>
        /// Clearing first leaves the basket holding exactly what the cache loader returns, or
        /// nothing when it returns null.
        /// </summary>
        public async Task Load()
        {
            Products.Clear();
            await GetMaxItems();
            LoadCache();
        }

        /// <summary>
        /// The features object changes Products, and that change set also drives the MaxItems
        /// adjustment set up in the constructor.
        /// </summary>
        public void Add(BasketProduct product)
        {
            Points = -1;
            PromotionEnquiries = null;
            _features.Add.Execute(product, Products);
        }

        public void SetPreferredTime(DateTime time)
        {
            // Only the short time string is compared, so the same clock time on another date
            // counts as unchanged and keeps the basket. An empty or null PreferredTime never
            // matches, so the first call always clears.
            if (!string.IsNullOrEmpty(PreferredTime) && time.ToShortTimeString().Equals(PreferredTime))
            {
                return;
            }

            // A new time empties both the stored basket for this user and site and the in-memory
            // Products.
            _cacheService.Delete(CacheKeys.Basket(_userService.UserId, _userService.SiteId));
            Products.Clear();

            PreferredTimeObject = time.ToUniversalTime();
            PreferredTime = time.ToShortTimeString();
        }

        public void Remove(string id)
        {
            Points = -1;
            PromotionEnquiries = null;
            _features.Remove.Execute(id, Products);
        }

        /// <summary>
        /// After Add sets Points to -1, the first call runs the feature and stores its answer, say
        /// 40. Later calls return 40 without calling it again until Add, Remove or Clear. A
        /// computed 0 is also kept.
        /// </summary>
        public async Task<int> GetPoints()
        {
            if (Points < 0)
            {
                Points = await _features.GetPoints.Execute(Products);
            }

            return Points;
        }

        public async Task<List<ApiPromotionEnquiry>> GetPromotionEnquiry()
        {
            // An empty list is not null, so it is cached just like a full one.
            if (PromotionEnquiries == null)
            {
                PromotionEnquiries = await _features.GetPromotionEnquiry.Execute();
            }

            return PromotionEnquiries;
        }

        public void Clear()
        {
            Points = -1;
            // Back at -1, the Products subscription stops adjusting MaxItems until it is set to a
            // positive value again.
            MaxItems = -1;
            _features.Clear.Execute(Products);
            OrderVerify = null;
            OrderPayResult = null;
            PaidOrder = null;
            PreferredTime = null;
            PromotionEnquiries = null;
        }

        public async System.Threading.Tasks.Task Verify(PaymentType paymentType, DateTime? selected = null)
        {
            PaymentType = paymentType;

            // A null or DateTime.MinValue selection falls back to the current UTC time. Any other
            // value is used as given, with no conversion.
            DateTime dt = selected == null || selected.Equals(DateTime.MinValue)
                ? DateTime.UtcNow
                : selected.Value;

            OrderVerify = await _features.Verify.Execute(Products, dt);

            switch (PaymentType)
            {
                case PaymentType.Free:
                    // Free pays only when the verified total is zero or less. For example, 0 calls
                    // PayFree, while 2.50 leaves OrderPayResult as it was.
                    if (OrderVerify.priceTotal <= 0)
                    {
                        SetPayResult(_features.PayFree.Execute(OrderVerify));
                    }
                    break;

                case PaymentType.Points:
                    SetPayResult(_features.PayPoints.Execute(OrderVerify));
                    break;

                case PaymentType.Balance:
                    SetPayResult(_features.PayBalance.Execute(OrderVerify));
                    break;

                case PaymentType.CostCode:
                    SetPayResult(_features.PayCostCode.Execute(OrderVerify));
                    break;

                // Any other type, such as card, leaves OrderPayResult to be supplied through
                // SetPayResult.
                default:
                    break;
            }
        }

        public void SetPayResult(ApiOrderPayResult result)
        {
            OrderPayResult = result;
        }

        public void SetMultiplePayResult(ApiOrderPayResult result)
        {
            MultipleOrderPayResult = result;
        }

        /// <summary>
        /// The promotion transaction is posted only when a paid order comes back, but the cache
        /// deletions and resets below run either way. Products is not emptied here.
        /// </summary>
        public async System.Threading.Tasks.Task Confirm(string extraInfo = " ")
        {
            PaidOrder = await _features.Confirm.Execute(OrderPayResult, OrderVerify, extraInfo);

            if (PaidOrder != null)
            {
                await _features.PostPromotionTransaction.Execute(Products, PaidOrder);
            }

            _cacheService.Delete(CacheKeys.Basket(_userService.UserId, _userService.SiteId));

            _cacheService.Delete(CacheKeys.UserOrders(_userService.UserId));
            _cacheService.Delete(CacheKeys.UserTransactionHistory(_userService.CardId));
            _cacheService.Delete(CacheKeys.UserCards(_userService.UserId));
            _cacheService.Delete(CacheKeys.CardRewards(_userService.CardId));
            _cacheService.Delete(CacheKeys.Rewards);
            _cacheService.Delete(CacheKeys.ActiveRewards(_userService.SiteId, _userService.CardId));

            // These are set to empty rather than null. Because SetPreferredTime treats both as
            // unset, its next call always clears the basket.
            PreferredTime = "";
            DeliveryLocationName = "";
            DeliveryLocation = 0;
            VatType = 0;
        }

        public Task<bool> IsSlotAvailable(DateTime dateTime)
            => _features.IsSlotAvailable.Execute(Products, dateTime);

        public Task<DateTime> FindFirstSlotAvailable()
            => _features.GetFirstSlotAvailable.Execute(Products);

        /// <summary>
        /// This returns today's remaining capacity: the site's limit for today minus the products
        /// already in the basket. For example, a limit of 12 with 3 products gives 9. When the site
        /// or today's entry is missing, max stays 0 and the result goes negative, for example -3.
        /// When the site has no times at all, the current MaxItems is returned unchanged.
        /// </summary>
        public async Task<int> GetMaxItems()
        {
            int max = 0;

            var thisSite = (await _siteService.GetAll()).FirstOrDefault(x => x.siteId.Equals(_userService.SiteId));

            if (thisSite != null)
            {
                var times = thisSite.siteTimes;

                if (times == null || !times.Any())
                {
                    return MaxItems;
                }

                // DateTime.Now gives the device's local day, not UTC.
                var dayInt = (int)DateTime.Now.DayOfWeek;
                // DayOfWeek numbers Sunday as 0, so it is mapped to 7. That gives Monday 1 through
                // Sunday 7, the numbering compared against dayOfWeek.
                int day = dayInt == 0 ? 7 : dayInt;

                var forDay = times.FirstOrDefault(x => x.dayOfWeek == day);
                
                if (forDay != null)
                {
                    max = forDay.maxItems;
                }
            }
            return max - Products.Count;
        }

        public void SetDeliveryLocation(int id)
        { 
            DeliveryLocation = id;
        }

        public void SetDeliveryLocationName(string name)
        {
            DeliveryLocationName = name;
        }

        public void SetVatType(int id)
        {
            VatType = id;
        }

        public void SetSpecialInstructions(string instructions)
        {
            SpecialInstructions = instructions;
        }

        /// <summary>
        /// AddOrUpdate is keyed by Id, so when the loaded data holds the same Id twice only the
        /// later entry remains.
        /// </summary>
        private void LoadCache()
        {
            var data = _features.Load.Execute();
            if (data != null)
            {
                Products.AddOrUpdate(data);
            }
        }

        /// <summary>
        /// This follows Verify but has no time argument and no cost-code branch. CostCode and Card
        /// fall to default, leaving MultipleOrderPayResult unchanged.
        /// </summary>
        public async Task VerifyMany(PaymentType paymentType)
        {
            PaymentType = paymentType;

            MultipleOrderVerify = await _features.VerifyMany.Execute(Products);

            switch (PaymentType)
            {
                case PaymentType.Free:
                    if (MultipleOrderVerify.priceTotal <= 0)
                    {
                        SetMultiplePayResult(_features.PayMultipleFree.Execute(MultipleOrderVerify));
                    }
                    break;

                case PaymentType.Points:
                    SetMultiplePayResult(_features.PayMultiplePoints.Execute(MultipleOrderVerify));
                    break;

                case PaymentType.Balance:
                    SetMultiplePayResult(_features.PayMultipleBalance.Execute(MultipleOrderVerify));
                    break;

                default:
                    break;
            }
        }

        public void SetDeliveryAddress(ApiUserAddress address)
        {
            DeliveryAddress = address;
        }

        public async System.Threading.Tasks.Task ConfirmMultiple(string extraInfo = " ")
        {
            // A card payment's result comes through SetPayResult; free, points and balance ones
            // through SetMultiplePayResult.
            MultiplePaidOrder = await _features.ConfirmMultiple.Execute(PaymentType == PaymentType.Card ? OrderPayResult : MultipleOrderPayResult, MultipleOrderVerify, extraInfo);

            // Unlike Confirm, the promotion transaction is posted without first checking that a
            // paid order came back.
            await _features.PostPromotionTransaction.Execute(Products, MultiplePaidOrder);

            _cacheService.Delete(CacheKeys.Basket(_userService.UserId, _userService.SiteId));
            _cacheService.Delete(CacheKeys.UserOrders(_userService.UserId));
            _cacheService.Delete(CacheKeys.UserTransactionHistory(_userService.CardId));
            _cacheService.Delete(CacheKeys.UserCards(_userService.UserId));
            _cacheService.Delete(CacheKeys.CardRewards(_userService.CardId));
            _cacheService.Delete(CacheKeys.Rewards);
            _cacheService.Delete(CacheKeys.ActiveRewards(_userService.SiteId, _userService.CardId));

            PreferredTime = "";
            DeliveryLocationName = "";
            DeliveryLocation = 0;
            VatType = 0;
        }

        public void SetDeliveryLocationAutomaticCharge(decimal charge)
        {
            DeliveryLocationAutomaticCharge = charge;
        }

        public void SetDeliveryLocationMinimumCharge(decimal charge)
        {
            DeliveryLocationMinimumCharge = charge;
        }

        /// <summary>
        /// Rebuilds Favourites from the server. Each favourite id is also written onto the matching
        /// menu product in the site categories, where there is one.
        /// </summary>
        public async Task GetFavourites()
        {
            var res = new List<ApiMenuProduct>();

            var items = await _features.GetFavourites.Execute();

            // All categories' menu products are flattened into one list. If a product appears in
            // several categories, only the first match receives the favourite id.
            var products = _siteService.Categories.Items.SelectMany(cat => cat.menuProducts.ToList()).ToList();

            foreach (var fav in items)
            {
                var product = products.FirstOrDefault(x => x.productId == fav.productId);

                Products.Items.FirstOrDefault(x => x.ProductId == fav.productId);

                // A favourite whose product is not on this site's menu has nothing to mark.
                if (product != null)
                {
                    product.favouriteProductId = fav.userFavouriteProductId;
                }

                res.Add(product);
            }

            // Clearing before adding drops any favourite that is no longer in the server's list.
            Favourites.Clear();
            Favourites.AddOrUpdate(items);
        }

        public async Task AddFavourite(int productId, List<int> productOptionIds)
        {
            // The whole list is fetched again afterwards, so Favourites and the menu marks pick up
            // the new entry's server-side favourite id.
            await _features.AddFavourite.Execute(productId, productOptionIds);
            await GetFavourites();
        }

        public async Task RemoveFavourite(int productId)
        {
            // Removal is done by the server's favourite id, not the product id, so it is looked up
            // from Favourites first.
            var fav = Favourites.Items.FirstOrDefault(x => x.productId == productId);
            await _features.RemoveFavourite.Execute(fav.userFavouriteProductId);
            await GetFavourites();
        }

        public bool IsInFavourites(int productId)
        {
            var fav = Favourites.Items.FirstOrDefault(x => x.productId == productId);
            return fav != null;
        }

        public int? GetFavouriteId(int productId)
        {
            var fav = Favourites.Items.FirstOrDefault(x => x.productId == productId);
            // This is null when the product is not among the loaded favourites.
            return fav?.userFavouriteProductId;
        }

        public void SetCostCentreId(int code)
        {
            CostCentreId = code;
        }
    }
}
