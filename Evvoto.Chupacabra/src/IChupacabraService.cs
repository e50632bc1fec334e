/*
 * Declares the contract for an asynchronous client covering accounts, loyalty cards, rewards,
 * locations, menus, orders, payments, e-vouchers, favourites and addresses. Init takes the
 * connection settings and an optional saved token and returns the service itself, so setup can be
 * chained before the first request. Every request method takes a CancellationToken, and all except
 * ChangePassword produce a string, which callers have to interpret themselves. GetToken also
 * yields a string, while Init and SetSavedToken accept a GetTokenResponse, so a caller must turn
 * that string into the response object before storing it as a token.
 */
namespace Evvoto.Chupacabra
{
    using Evvoto.Chupacabra.Models.Request;
    using Evvoto.Chupacabra.Models.Response;
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;

    public interface IChupacabraService
    {
        /// <summary>
        /// The return type lets a caller chain Init straight into a request. Leaving out the token
        /// argument passes null. The card type id is a string here, whereas AllocateCard and the
        /// GetAvailableEvouchers overload take it as an int.
        /// </summary>
        IChupacabraService Init(string connection, string channelId, string cardTypeId, string urlBase, GetTokenResponse token = null);

        /// <summary>
        /// Takes the same GetTokenResponse type as Init, so a token can also be supplied after
        /// initialisation rather than only through Init.
        /// </summary>
        void SetSavedToken(GetTokenResponse token);

        /// <summary>
        /// A settable callback taking one string; unlike ITokenSaver.Saver it has a setter and
        /// receives an argument.
        /// </summary>
        Action<string> Saver { get; set; }

        /// <summary>
        /// A settable callback of one string; nothing in this contract says when an implementation
        /// invokes it.
        /// </summary>
        Action<string> SSLErrorHandler { get; set; }

        Task<string> ResourceUpdates(CancellationToken cancellationToken);

        Task<string> Register(RegisterUserRequest user, CancellationToken cancellationToken);

        /// <summary>
        /// The credentials go in as plain strings and the result comes back as a string rather than
        /// a GetTokenResponse.
        /// </summary>
        Task<string> GetToken(string userName, string password, CancellationToken cancellationToken);

        Task<string> GetCurrentUser(CancellationToken cancellationToken);

        Task<string> PutCurrentUser(string user, CancellationToken cancellationToken);

        Task<string> GetUserInfo(CancellationToken cancellationToken);

        Task<string> GetMyCards(CancellationToken cancellationToken);

        Task<string> ForgotPassword(string email, CancellationToken cancellationToken);

        /// <summary>
        /// The only member whose result is a bool rather than a string.
        /// </summary>
        Task<bool> ChangePassword(
            string oldPassword,
            string newPassword,
            CancellationToken cancellationToken);

        /// <summary>
        /// The date range is passed as plain strings, so this signature enforces no date type or
        /// format.
        /// </summary>
        Task<string> GetTransactions(
            int cardId,
            string startDate,
            string endDate,
            CancellationToken cancellationToken);

        /// <summary>
        /// Takes the same arguments as GetTransactions: a card id plus a start and end date given
        /// as strings.
        /// </summary>
        Task<string> GetRewardTransactions(
            int cardId,
            string startDate,
            string endDate,
            CancellationToken cancellationToken);

        Task<string> GetCardRequestCode(
            int cardId,
            CancellationToken cancellationToken);

        Task<string> GetPointsEnquiry(
            GetPromotionTransactionPost transaction,
            CancellationToken cancellationToken);

        Task<string> SetPointsEnquiry(
            GetPromotionTransactionPost transaction,
            CancellationToken cancellationToken);

        Task<string> GetPromotionEnquiry(
            GetPromotionEnquiryPost promotion,
            CancellationToken cancellationToken);

        Task<string> AllocateCard(
            int cardTypeId,
            CancellationToken cancellationToken);

        Task<string> ActivationCode(
            string email,
            CancellationToken cancellationToken);

        Task<string> PromotionTransaction(
            GetPromotionTransactionPost transaction,
            CancellationToken cancellationToken);

        /// <summary>
        /// The card id travels separately from the PostRemoveBalance body; PostAddBalance follows
        /// the same pattern.
        /// </summary>
        Task<string> RemoveBalance(
            PostRemoveBalance removeBalance,
            int cardId,
            CancellationToken cancellationToken);

        Task<string> GetCostCentreCodes(CancellationToken cancellationToken);

        Task<string> GetContactMethods(CancellationToken cancellationToken);

        Task<string> GetCities(CancellationToken cancellationToken);

        /// <summary>
        /// Its CancellationToken parameter is named token rather than cancellationToken, which
        /// matters for callers that use named arguments.
        /// </summary>
        Task<string> DeleteAccount(CancellationToken token);

        Task<string> GetActiveRewards(int siteId, int cardId, CancellationToken cancellationToken);

        Task<string> GetMobileRewards(CancellationToken cancellationToken);

        Task<string> GetRewardAttributes(int rewardId, CancellationToken cancellationToken);

        Task<string> GetRewardsByCardId(int cardId, CancellationToken cancellationToken);

        Task<string> GetHomeReward(CancellationToken cancellationToken);
        Task<string> GetLocations(CancellationToken cancellationToken);

        Task<string> GetLocationById(int id, CancellationToken cancellationToken);

        Task<string> GetBuildingsByLocation(int locationId, CancellationToken cancellationToken);

        Task<string> GetLocationByUserId(int userId, CancellationToken cancellationToken);

        Task<string> GetSites(CancellationToken cancellationToken);

        /// <summary>
        /// This overload takes no time; the one below adds one as a string.
        /// </summary>
        Task<string> GetMenu(int siteId, CancellationToken cancellationToken);

        Task<string> GetMenu(int siteId, string time, CancellationToken cancellationToken);

        Task<string> GetSiteTimes(int siteId, CancellationToken cancellationToken);

        Task<string> GetSiteDeliveryOptions(int siteId, CancellationToken cancellationToken);

        /// <summary>
        /// Returns a string rather than a bool, so the caller must interpret the availability
        /// answer itself.
        /// </summary>
        Task<string> IsTimeSlotAvailable(ApiTimeSlot slot, int siteId, CancellationToken cancellationToken);

        Task<string> GetDeliveryLocations(CancellationToken cancellationToken);

        Task<string> GetDeliveryLocationDetails(int deliveryLocationId, CancellationToken cancellationToken);

        Task<string> GetVatTypes(CancellationToken cancellationToken);

        Task<string> GetVatRate(int id, CancellationToken cancellationToken);

        Task<string> GetMenuCategoryTimes(int menuCategoryId, CancellationToken cancellationToken);

        Task<string> IsSegmentLinkedToCard(int segmentId, int cardId, CancellationToken cancellationToken);

        Task<string> GetMyOrders(CancellationToken cancellationToken);

        Task<string> GetOrderTypes(CancellationToken cancellationToken);

        Task<string> OrderVerify(ApiOrderCheckoutPost checkout, CancellationToken cancellationToken);

        /// <summary>
        /// Identical to the overload above except for the extra int varTypeId.
        /// </summary>
        Task<string> OrderVerify(ApiOrderCheckoutPost checkout, int varTypeId, CancellationToken cancellationToken);

        /// <summary>
        /// The batch form of OrderVerify, taking a list of checkouts; it pairs with
        /// OrderConfirmMultiple, which takes a checkout id string.
        /// </summary>
        Task<string> OrderVerifyMultiple(List<ApiOrderCheckoutPost> checkout, CancellationToken cancellationToken);

        /// <summary>
        /// Here the order id is a string, whereas GetOrder takes an int order id.
        /// </summary>
        Task<string> OrderConfirm(ApiOrderPayment payment, string orderId, CancellationToken cancellationToken);

        Task<string> OrderConfirmMultiple(ApiOrderPayment payment, string checkoutId, CancellationToken cancellationToken);

        Task<string> GetOrder(int orderId, CancellationToken cancellationToken);

        Task<string> GetMyCreditCards(CancellationToken cancellationToken);

        Task<string> PostUserCreditCard(PostUserCreditCard card, CancellationToken cancellationToken);

        Task<string> PostUserCreditCardAsDefault(int cardId, CancellationToken cancellationToken);

        Task<string> DeleteUserCreditCard(int cardId, CancellationToken cancellationToken);

        /// <summary>
        /// As with RemoveBalance, the target card id is passed separately from the payment body.
        /// </summary>
        Task<string> PostAddBalance(ApiLoyaltyCardPayment payment, int cardId, CancellationToken cancellationToken);

        Task<string> GetPaymentConfigurations(CancellationToken cancellationToken);
        Task<string> GetFeedbackTypes(CancellationToken cancellationToken);
        Task<string> PostFeedback(int feedbackId, string message, CancellationToken cancellationToken);

        Task<string> GetAvailableEvouchers(CancellationToken cancellationToken);

        /// <summary>
        /// Narrows GetAvailableEvouchers by an int card type id; the overload above takes no
        /// filter.
        /// </summary>
        Task<string> GetAvailableEvouchers(int cardTypeId, CancellationToken cancellationToken);

        /// <summary>
        /// Accepts a list, so several vouchers can be created in one call.
        /// </summary>
        Task<string> NewEvoucher(List<ApiEvoucherNew> vouchers, CancellationToken cancellationToken);

        Task<string> EvoucherCompleteTransaction(PostEvoucherCompleteTransaction transaction, CancellationToken cancellationToken);

        Task<string> GetMyEvouchers(CancellationToken cancellationToken);

        Task<string> GetAdminEvouchers(CancellationToken cancellationToken);

        Task<string> GetFilteredAdminEvouchers(CancellationToken cancellationToken);

        Task<string> GetAppVersion(CancellationToken cancellationToken);

        Task<string> GetTenantConfiguration(CancellationToken cancellationToken);

        Task<string> GetAllowedDomains(CancellationToken cancellationToken);

        Task<string> GetProductNutritionInformation(int productId, CancellationToken cancellationToken);

        Task<string> GetProductAllergenInformation(int productId, CancellationToken cancellationToken);

        Task<string> GetAllNutritionInformation(CancellationToken cancellationToken);

        Task<string> GetAllAllergenInformation(CancellationToken cancellationToken);

        Task<string> GetFavouriteProducts(CancellationToken cancellationToken);

        Task<string> AddToFavouriteProducts(ApiAddFavouriteProduct product, CancellationToken cancellationToken);

        Task<string> RemoveFromFavouriteProducts(int favouriteId, CancellationToken cancellationToken);

        /// <summary>
        /// Reuses ApiAddFavouriteProduct as the update body and identifies the entry by
        /// favouriteId, the same id RemoveFromFavouriteProducts takes.
        /// </summary>
        Task<string> UpdateFavouriteProducts(int favouriteId, ApiAddFavouriteProduct product, CancellationToken cancellationToken);

        /// <summary>
        /// Takes a list of addresses, whereas UpdateUserAddress takes a single address plus its id.
        /// </summary>
        Task<string> AddUserAddress(List<PostAddUserAddress> address, CancellationToken cancellationToken);

        Task<string> UpdateUserAddress(PostAddUserAddress address, int addressId,
            CancellationToken cancellationToken);

        Task<string> DeleteUserAddress(int addressId, CancellationToken cancellationToken);

        Task<string> SetDefaultUserAddress(int addressId, CancellationToken cancellationToken);

        Task<string> GetUserAddresses(CancellationToken cancellationToken);

        Task<string> GetMenuCategoryByMenuId(int menuId, CancellationToken cancellationToken);
    }
}
