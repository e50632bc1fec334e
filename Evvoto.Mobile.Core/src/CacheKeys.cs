/*
 * Builds the string keys and expiry times for cached data. Fixed keys are plain properties, and
 * per-entity keys embed a user, site, card, menu, product or other id so each entity gets its own
 * entry. Every member is computed on each read, so keys come out as fresh strings and expiry times
 * move with the clock. The same builder must be used to write and to read an entry, because the
 * key text is the only link between the two.
 */
using System;

namespace Evvoto.Mobile.Core
{
    public static class CacheKeys
    {
        public static string ResourcesUpdatedAt => "ResourcesUpdatedAt";

        /// <summary>
        /// userId 42 gives UserToken_42. Per-user keys differ only by prefix, so the same id passed
        /// to two builders never collides.
        /// </summary>
        public static string UserTokenKey(int userId) => $"UserToken_{userId}";

        public static string UserKey(int userId) => $"UserKey_{userId}";

        public static string UserOffers(int userId) => $"UserOffers_{userId}";

        public static string UserOffersUpdated(int userId) => $"UserOffersUpdated_{userId}";

        public static string LocationsKey => "Locations";

        /// <summary>
        /// Location(7) gives Locations_7. It shares the Locations prefix of LocationsKey but never
        /// equals it, because it always adds an underscore and the id.
        /// </summary>
        public static string Location(int locationId) => $"Locations_{locationId}";

        public static string UserLocationKey(int userId) => $"LocationKey_{userId}";

        public static string Sites => "Sites";

        public static string UserSiteKey(int userId) => $"SiteKey_{userId}";

        public static string UserCards(int userId) => $"UserCards_{userId}";

        public static string UserCreditCards(int userId) => $"UserCreditCards_{userId}";

        public static string UserEvoucherCreditCards(int userId) => $"UserEvoucherCreditCards_{userId}";

        public static string RewardAttribute(int rewardId) => $"RewardAttribute_{rewardId}";

        public static string Rewards => "Rewards";

        public static string CardRewards(int cardId) => $"Rewards_{cardId}";

        /// <summary>
        /// The site id comes first, so ActiveRewards(3, 8) gives ActiveRewards_Site_3_Card_8.
        /// Swapping the arguments addresses another entry.
        /// </summary>
        public static string ActiveRewards(int siteId, int cardId) => $"ActiveRewards_Site_{siteId}_Card_{cardId}";

        public static string SiteMenu(int siteId) => $"Menu_Site_{siteId}";

        public static string UserOrders(int userId) => $"Order_{userId}";

        /// <summary>
        /// For card 12 the three transaction-history keys are TransactionHistory_12_Updated,
        /// TransactionHistory_12_First_Update and TransactionHistory_12_Last_Update_Updated. They
        /// share a prefix but never equal each other.
        /// </summary>
        public static string UserTransactionHistory(int cardId) => $"TransactionHistory_{cardId}_Updated";

        public static string UserTransactionHistoryFirstUpdate(int cardId) => $"TransactionHistory_{cardId}_First_Update";

        public static string UserTransactionHistoryLastUpdate(int cardId) => $"TransactionHistory_{cardId}_Last_Update_Updated";

        public static string Basket(int userId, int siteId) => $"Basket_{userId}_{siteId}";

        public static string OrderTypes => "OrderTypes";

        public static string SiteDeliveryOptions(int siteId) => $"SiteDeliveryOptions_{siteId}";

        public static string DeliveryLocations => "DeliveryLocations";

        public static string VatTypes => "VatTypes";

        public static string MenuCategories(int menuId) => $"MenuCategories_{menuId}";

        /// <summary>
        /// A null card interpolates as empty text, so every null gives the same key,
        /// CardExpiration_.
        /// </summary>
        public static string CardExpiration(string card) => $"CardExpiration_{card}";

        public static string FeedbackTypes => "FeedbackTypes";

        public static string AllEVouchers => "AllVouchers";

        public static string UserEvouchers(int userId) => $"UserEvouchers_{userId}";

        public static string AdminEvoucher(int voucherId) => $"AdminEvoucher_{voucherId}";

        /// <summary>
        /// This uses the same AdminEvoucher_ prefix as AdminEvoucher. AdminEmailEvoucher("5") and
        /// AdminEvoucher(5) therefore both give AdminEvoucher_5 and address one entry.
        /// </summary>
        public static string AdminEmailEvoucher(string voucherId) => $"AdminEvoucher_{voucherId}";

        public static string PaymentConfigurations => "PaymentConfigurations";

        public static string MenuCategoryTimes(int menuCategoryId) => $"MenuCategoryTimes_{menuCategoryId}";

        public static string PasswordRegex => "PasswordRegex";

        public static string ProductNutrition(int productId) => $"ProductNutrition_{productId}";

        public static string Nutrition(int productId) => $"Nutrition_{productId}";

        public static string Allergen(int productId) => $"Allergen_{productId}";

        public static string SiteNutrition => "SiteNutrition";

        public static string SiteAllergen => "SiteAllergen";

        public static string Addresses(int userId) => $"Addresses_{userId}";

        public static string LegacyFENDABEXLocation(int locationId) => $"LegacyFENDABEXLocation_{locationId}";

        public static string LegacyFENDABEXRewardList => "LegacyFENDABEXRewardList";

        /// <summary>
        /// Site 3 and card 4 give LegacyFENDABEXCardRewardList_3_4. The one-argument overload below
        /// gives LegacyFENDABEXCardRewardList_4 for card 4, so the two overloads never share keys.
        /// </summary>
        public static string LegacyFENDABEXCardRewardList(int siteId, int cardId) => $"LegacyFENDABEXCardRewardList_{siteId}_{cardId}";

        public static string LegacyFENDABEXRewardListWithAttributes => "LegacyFENDABEXRewardListWithAttributes";

        public static string LegacyFENDABEXCardRewardList(int cardId) => $"LegacyFENDABEXCardRewardList_{cardId}";

        public static string LegacyFENDABEXCard => "LegacyFENDABEXCard";

        public static string LegacyFENDABEXLocationTimeList => "LegacyFENDABEXLocationTimeList";

        public static string LegacyFENDABEXSite(int siteId) => $"LegacyFENDABEXSite_{siteId}";

        public static string LegacyFENDABEXMenu(int siteId) => $"LegacyFENDABEXMenu_{siteId}";

        public static string LegacyFENDABEXUser => "LegacyFENDABEXUser";

        public static string LegacyFENDABEXOrders => "LegacyFENDABEXOrders";

        public static string LegacyFENDABEXOrdersForUser(int userId, int siteId) => $"LegacyFENDABEXOrdersForUser_{userId}_{siteId}";

        public static string LegacyFENDABEXOrderById(int orderId) => $"LegacyFENDABEXOrderById_{orderId}";

        public static string LegacyFENDABEXSites => "LegacyFENDABEXSites";

        /// <summary>
        /// The key is built by concatenation, where null parts become empty, so ("9", "a", "b")
        /// gives LegacyFENDABEXTransactionList_9_a_b. The date strings go in exactly as given, so
        /// the same day formatted two ways gives two different keys.
        /// </summary>
        public static string LegacyFENDABEXTransactionList(string cardId, string startDate, string endDate) => "LegacyFENDABEXTransactionList_" + cardId + "_" + startDate + "_" + endDate;

        public static string LegacyBookings => "LegacyBookings";

        public static string ContactMethods => "ContactMethods";

        public static string Cities => "Cities";

        public static string Reviewed => "Reviewed";

        public static string IgnoredReview => "IgnoredReview";

        public static string ReviewDurationCount => "ReviewDurationCount";

        /// <summary>
        /// Each read takes the current UTC time and returns now plus one minute (Short) or now plus
        /// fifteen minutes (Session). A result that has already been stored stays fixed, while a
        /// later read gives a later time.
        /// </summary>
        public static class Expiration
        {
            public static DateTimeOffset Short => DateTimeOffset.UtcNow.AddMinutes(1);
            public static DateTimeOffset Session => DateTimeOffset.UtcNow.AddMinutes(15);
        }
    }
}
