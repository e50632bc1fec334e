/*
 * Declares the REST endpoints of a service as a Refit interface, from which Refit builds the
 * client that sends each request. Every method returns the raw HttpResponseMessage, so the callers
 * read the status code and deserialize the content themselves. The Authorization header of each
 * method holds only a scheme name (Basic, Bearer or Bearer_Refresh) and no credentials. Setting
 * the actual credentials is left to the HttpClient pipeline, which can tell the calls apart by
 * that scheme. Each method also takes a CancellationToken, which Refit passes through to the HTTP
 * send so a caller can abandon a request in flight.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Evvoto.Chupacabra.Models.Request;
using Refit;

namespace Evvoto.Chupacabra
{
    /// <summary>
    /// Refit merges a header declared on the interface into every method, so each request carries
    /// this Content-Type alongside its own Authorization header, including GET and DELETE calls
    /// that send no body.
    /// </summary>
    [Headers("Content-Type: application/json")]
    interface IChupacabraApi 
    {
        /// <summary>
        /// The value "Bearer" is a scheme with no token after it. Every method marked this way
        /// depends on the pipeline to attach the current access token before the request leaves.
        /// </summary>
        [Headers("Authorization: Bearer")]
        [Get("/resourceUpdates")]
        Task<HttpResponseMessage> ResourceUpdates(CancellationToken cancellationToken);

        /// <summary>
        /// RegisterUserRequest is serialized as the JSON body. The call goes out under the Basic
        /// scheme, as GetToken does, rather than Bearer.
        /// </summary>
        [Headers("Authorization: Basic")]
        [Post("/register")]
        Task<HttpResponseMessage> Register([Body]RegisterUserRequest body, CancellationToken cancellationToken);

        /// <summary>
        /// Shares its route with RefreshToken. The two differ only in the Authorization scheme and
        /// in that this one declares a body.
        /// </summary>
        [Headers("Authorization: Basic")]
        [Post("/oauth/token")]
        Task<HttpResponseMessage> GetToken([Body]GetTokenRequest body, CancellationToken cancellationToken);

        /// <summary>
        /// Bearer_Refresh is a distinct scheme name, so the pipeline can tell a refresh call apart
        /// from an ordinary Bearer call on the same route. No body is declared: HttpLoggingHandler
        /// sends the call with the Basic credentials and a body holding the refresh token.
        /// </summary>
        [Headers("Authorization: Bearer_Refresh")]
        [Post("/oauth/token")]
        Task<HttpResponseMessage> RefreshToken(CancellationToken cancellationToken);

        /// <summary>
        /// Shares the /currentuser route with PutCurrentUser. This GET reads the resource, and the
        /// PUT below replaces it with the ApiUser it sends as the body.
        /// </summary>
        [Headers("Authorization: Bearer")]
        [Get("/currentuser")]
        Task<HttpResponseMessage> GetCurrentUser(CancellationToken cancellationToken);

        [Headers("Authorization: Bearer")]
        [Put("/currentuser")]
        Task<HttpResponseMessage> PutCurrentUser([Body] ApiUser user, CancellationToken cancellationToken);

        /// <summary>
        /// Uses the userinfo route under /oauth, next to the token routes, but with the ordinary
        /// Bearer scheme rather than Bearer_Refresh.
        /// </summary>
        [Headers("Authorization: Bearer")]
        [Get("/oauth/userinfo")]
        Task<HttpResponseMessage> GetUserInfo(CancellationToken cancellationToken);

        [Headers("Authorization: Bearer")]
        [Get("/mycards")]
        Task<HttpResponseMessage> GetMyCards(CancellationToken cancellationToken);

        /// <summary>
        /// One of the Basic-scheme calls. The PostForgotPassword parameter named email is sent
        /// whole as the JSON body.
        /// </summary>
        [Headers("Authorization: Basic")]
        [Post("/forgotpassword")]
        Task<HttpResponseMessage> ForgotPassword([Body] PostForgotPassword email, CancellationToken cancellationToken);

        [Headers("Authorization: Bearer")]
        [Post("/changepassword")]
        Task<HttpResponseMessage> ChangePassword([Body] PostChangePassword passwords, CancellationToken cancellationToken);

        /// <summary>
        /// Refit fills cardId, startDate and endDate into the path segments by matching parameter
        /// names. The dates therefore travel in the path as whatever text the caller passes, not as
        /// query parameters.
        /// </summary>
        [Headers("Authorization: Bearer")]
        [Get("/cards/{cardId}/transactions/{startDate}/{endDate}")]
        Task<HttpResponseMessage> GetTransactions(int cardId, string startDate, string endDate, CancellationToken cancellationToken);

        /// <summary>
        /// Same route shape and parameters as GetTransactions, differing only in the
        /// rewardTransactions segment.
        /// </summary>
        [Headers("Authorization: Bearer")]
        [Get("/cards/{cardId}/rewardTransactions/{startDate}/{endDate}")]
        Task<HttpResponseMessage> GetRewardTransactions(int cardId, string startDate, string endDate, CancellationToken cancellationToken);

        /// <summary>
        /// A POST with no body: the card is chosen only by the cardId path segment.
        /// </summary>
        [Headers("Authorization: Bearer")]
        [Post("/cards/{cardId}/requestcode")]
        Task<HttpResponseMessage> GetCardRequestCode(int cardId, CancellationToken cancellationToken);

        [Headers("Authorization: Bearer")]
        [Post("/cards/pointsenquiry")]
        Task<HttpResponseMessage> GetPointsEnquiry([Body] GetPromotionTransactionPost transaction, CancellationToken cancellationToken);

        /// <summary>
        /// Same verb, route, scheme and body type as GetPointsEnquiry, so the two methods send
        /// identical requests.
        /// </summary>
        [Headers("Authorization: Bearer")]
        [Post("/cards/pointsenquiry")]
        Task<HttpResponseMessage> SetPointsEnquiry([Body] GetPromotionTransactionPost transaction, CancellationToken cancellationToken);

        [Headers("Authorization: Bearer")]
        [Post("/cards/promotionenquiry")]
        Task<HttpResponseMessage> GetPromotionEnquiry([Body] GetPromotionEnquiryPost promotion, CancellationToken cancellationToken);

        /// <summary>
        /// The ApiAllocateCardPost parameter, named cardTypeId, is sent as the JSON body, not
        /// placed in the route.
        /// </summary>
        [Headers("Authorization: Bearer")]
        [Post("/AllocateCard")]
        Task<HttpResponseMessage> AllocateCard([Body] ApiAllocateCardPost cardTypeId, CancellationToken cancellationToken);

        /// <summary>
        /// Sent under the Basic scheme. The ApiActivationCode parameter, named email, is the JSON
        /// body.
        /// </summary>
        [Headers("Authorization: Basic")]
        [Post("/register/activationcode")]
        Task<HttpResponseMessage> ActivationCode([Body] ApiActivationCode email, CancellationToken cancellationToken);

        [Headers("Authorization: Bearer")]
        [Post("/cards/promotiontransaction")]
        Task<HttpResponseMessage> PromotionTransaction([Body] GetPromotionTransactionPost transaction, CancellationToken cancellationToken);

        /// <summary>
        /// The body parameter comes before the route parameter. The order does not matter because
        /// Refit binds {cardId} by name and takes the [Body] parameter as the content.
        /// </summary>
        [Headers("Authorization: Bearer")]
        [Post("/cards/{cardId}/removebalance")]
        Task<HttpResponseMessage> RemoveBalance([Body] PostRemoveBalance removeBalance, int cardId, CancellationToken cancellationToken);

        [Headers("Authorization: Bearer")]
        [Get("/myCostCentreCodes")]
        Task<HttpResponseMessage> GetCostCentreCodes(CancellationToken cancellationToken);

        /// <summary>
        /// Lookup data fetched under the Basic scheme. GetCities below is fetched the same way.
        /// </summary>
        [Headers("Authorization: Basic")]
        [Get("/contactMethods")]
        Task<HttpResponseMessage> GetContactMethods(CancellationToken cancellationToken);

        [Headers("Authorization: Basic")]
        [Get("/cities")]
        Task<HttpResponseMessage> GetCities(CancellationToken cancellationToken);

        [Headers("Authorization: Bearer")]
        [Delete("/removeuser")]
        Task<HttpResponseMessage> DeleteAccount(CancellationToken cancellationToken);

        /// <summary>
        /// The query string is part of the route template, so Refit fills both siteId and cardId
        /// into it. For example, siteId 4 and cardId 12 give /activeRewards?siteId=4&amp;cardId=12.
        /// </summary>
        [Headers("Authorization: Bearer")]
        [Get("/activeRewards?siteId={siteId}&cardId={cardId}")]
        Task<HttpResponseMessage> GetActiveRewards(int siteId, int cardId, CancellationToken cancellationToken);

        /// <summary>
        /// The filters are fixed in the template, so every call asks for the same filtered list and
        /// the method takes no filter arguments.
        /// </summary>
        [Headers("Authorization: Bearer")]
        [Get("/rewards?enabled=true&mobile=yes&includeAttributes=true")]
        Task<HttpResponseMessage> GetMobileRewards(CancellationToken cancellationToken);

        /// <summary>
        /// The rewardId fills the path. Compare GetMobileRewards, which asks for attributes through
        /// its includeAttributes flag instead.
        /// </summary>
        [Headers("Authorization: Bearer")]
        [Get("/rewards/{rewardId}/attributes")]
        Task<HttpResponseMessage> GetRewardAttributes(int rewardId, CancellationToken cancellationToken);

        [Headers("Authorization: Bearer")]
        [Get("/myrewards/{cardId}")]
        Task<HttpResponseMessage> GetRewardsByCardId(int cardId, CancellationToken cancellationToken);

        [Headers("Authorization: Bearer")]
        [Get("/rewardToDisplay")]
        Task<HttpResponseMessage> GetHomeReward(CancellationToken cancellationToken);

        [Headers("Authorization: Bearer")]
        [Get("/locations")]
        Task<HttpResponseMessage> GetLocations(CancellationToken cancellationToken);

        [Headers("Authorization: Bearer")]
        [Get("/locations/{id}")]
        Task<HttpResponseMessage> GetLocationById(int id, CancellationToken cancellationToken);

        [Headers("Authorization: Bearer")]
        [Get("/locations/{id}/buildings")]
        Task<HttpResponseMessage> GetBuildingsByLocation(int id, CancellationToken cancellationToken);

        [Headers("Authorization: Bearer")]
        [Get("/users/{userId}/location")]
        Task<HttpResponseMessage> GetLocationByUserId(int userId, CancellationToken cancellationToken);

        [Headers("Authorization: Bearer")]
        [Get("/sites")]
        Task<HttpResponseMessage> GetSites(CancellationToken cancellationToken);

        [Headers("Authorization: Bearer")]
        [Get("/sites/{siteId}/fullmenu")]
        Task<HttpResponseMessage> GetMenu(int siteId, CancellationToken cancellationToken);

        /// <summary>
        /// Overloads GetMenu by signature. With a time argument the request goes to /menus and
        /// carries the time as the preferredCollectionTime query value. Without one it goes to
        /// /fullmenu.
        /// </summary>
        [Headers("Authorization: Bearer")]
        [Get("/sites/{siteId}/menus?preferredCollectionTime={time}")]
        Task<HttpResponseMessage> GetMenu(int siteId, string time, CancellationToken cancellationToken);

        [Headers("Authorization: Bearer")]
        [Get("/sites/{siteId}/times")]
        Task<HttpResponseMessage> GetSiteTimes(int siteId, CancellationToken cancellationToken);

        [Headers("Authorization: Bearer")]
        [Get("/sites/{siteId}/deliveryoptions")]
        Task<HttpResponseMessage> GetSiteDeliveryOptions(int siteId, CancellationToken cancellationToken);

        /// <summary>
        /// A POST whose ApiTimeSlot body describes the slot to check, while siteId goes into the
        /// path.
        /// </summary>
        [Headers("Authorization: Bearer")]
        [Post("/sites/{siteId}/timeSlots")]
        Task<HttpResponseMessage> IsTimeSlotAvailable([Body] ApiTimeSlot slot, int siteId, CancellationToken cancellationToken);

        [Headers("Authorization: Bearer")]
        [Get("/deliveryLocations")]
        Task<HttpResponseMessage> GetDeliveryLocations(CancellationToken cancellationToken);

        [Headers("Authorization: Bearer")]
        [Get("/deliveryLocations/{deliveryLocationId}")]
        Task<HttpResponseMessage> GetDeliveryLocationDetails(int deliveryLocationId, CancellationToken cancellationToken);

        [Headers("Authorization: Bearer")]
        [Get("/vatType")]
        Task<HttpResponseMessage> GetVatTypes(CancellationToken cancellationToken);
        
        [Headers("Authorization: Bearer")]
        [Get("/vats/{id}")]
        Task<HttpResponseMessage> GetVatRate(int id, CancellationToken cancellationToken);

        [Headers("Authorization: Bearer")]
        [Get("/menucategoriesTimes/{menuCategoryId}")]
        Task<HttpResponseMessage> GetMenuCategoryTimes(int menuCategoryId, CancellationToken cancellationToken);

        /// <summary>
        /// Both ids fill path segments. The segment id comes before the card id in the route,
        /// matching the parameter order.
        /// </summary>
        [Headers("Authorization: Bearer")]
        [Get("/segments/{segmentId}/stats/{cardId}")]
        Task<HttpResponseMessage> IsSegmentLinkedToCard(int segmentId, int cardId, CancellationToken cancellationToken);

        /// <summary>
        /// showAll=true is fixed in the route, so every call sends the same query.
        /// </summary>
        [Headers("Authorization: Bearer")]
        [Get("/orders/myOrders?showAll=true")]
        Task<HttpResponseMessage> GetMyOrders(CancellationToken cancellationToken);

        [Headers("Authorization: Bearer")]
        [Get("/ordertypes")]
        Task<HttpResponseMessage> GetOrderTypes(CancellationToken cancellationToken);

        [Headers("Authorization: Bearer")]
        [Post("/checkout/verify")]
        Task<HttpResponseMessage> OrderVerify([Body] ApiOrderCheckoutPost checkout, CancellationToken cancellationToken);

        /// <summary>
        /// The whole list is serialized as one JSON array body, where OrderVerify sends a single
        /// object to /checkout/verify.
        /// </summary>
        [Headers("Authorization: Bearer")]
        [Post("/checkout/verifyMultiple")]
        Task<HttpResponseMessage> OrderVerifyMultiple([Body] List<ApiOrderCheckoutPost> checkout, CancellationToken cancellationToken);

        /// <summary>
        /// The route has no placeholder for varTypeId, so Refit appends it to the query string
        /// under the AliasAs name. For example, varTypeId 3 sends POST /checkout/verify?vatTypeId=3
        /// with the checkout as the body.
        /// </summary>
        [Headers("Authorization: Bearer")]
        [Post("/checkout/verify")]
        Task<HttpResponseMessage> OrderVerify([Body] ApiOrderCheckoutPost checkout, [AliasAs("vatTypeId")] int varTypeId, CancellationToken cancellationToken);

        /// <summary>
        /// Here orderId is a string that fills the path segment, while GetOrder below takes an int
        /// for its orderId.
        /// </summary>
        [Headers("Authorization: Bearer")]
        [Post("/checkout/{orderId}/confirm")]
        Task<HttpResponseMessage> OrderConfirm([Body] ApiOrderPayment payment, string orderId, CancellationToken cancellationToken);

        /// <summary>
        /// Takes the same ApiOrderPayment body and string orderId as OrderConfirm and differs only
        /// in the last route segment.
        /// </summary>
        [Headers("Authorization: Bearer")]
        [Post("/checkout/{orderId}/confirmMutiple")]
        Task<HttpResponseMessage> OrderConfirmMultiple([Body] ApiOrderPayment payment, string orderId, CancellationToken cancellationToken);

        [Headers("Authorization: Bearer")]
        [Get("/orders/{orderId}")]
        Task<HttpResponseMessage> GetOrder(int orderId, CancellationToken cancellationToken);

        [Headers("Authorization: Bearer")]
        [Get("/userCards")]
        Task<HttpResponseMessage> GetMyCreditCards(CancellationToken cancellationToken);

        /// <summary>
        /// The PostUserCreditCard body goes to the same /userCards route that GetMyCreditCards
        /// reads with GET.
        /// </summary>
        [Headers("Authorization: Bearer")]
        [Post("/userCards")]
        Task<HttpResponseMessage> PostUserCreditCard([Body] PostUserCreditCard card, CancellationToken cancellationToken);

        /// <summary>
        /// A POST with no body. The card to mark as default is named only by the cardId path
        /// segment.
        /// </summary>
        [Headers("Authorization: Bearer")]
        [Post("/userCards/default/{cardId}")]
        Task<HttpResponseMessage> PostUserCreditCardAsDefault(int cardId, CancellationToken cancellationToken);

        /// <summary>
        /// A DELETE carries no body, so cardId in the path is the only input.
        /// </summary>
        [Headers("Authorization: Bearer")]
        [Delete("/userCards/{cardId}")]
        Task<HttpResponseMessage> DeleteUserCreditCard(int cardId, CancellationToken cancellationToken);

        /// <summary>
        /// Same route shape as RemoveBalance, with addbalance in place of removebalance and an
        /// ApiLoyaltyCardPayment body.
        /// </summary>
        [Headers("Authorization: Bearer")]
        [Post("/cards/{cardId}/addbalance")]
        Task<HttpResponseMessage> PostAddBalance([Body] ApiLoyaltyCardPayment payment, int cardId, CancellationToken cancellationToken);

        [Headers("Authorization: Bearer")]
        [Get("/paymentConfigurations")]
        Task<HttpResponseMessage> GetPaymentConfigurations(CancellationToken cancellationToken);

        [Headers("Authorization: Bearer")]
        [Get("/feedbacktype")]
        Task<HttpResponseMessage> GetFeedbackTypes(CancellationToken cancellationToken);

        [Headers("Authorization: Bearer")]
        [Post("/feedback")]
        Task<HttpResponseMessage> PostFeedback([Body] PostFeedback feedback, CancellationToken cancellationToken);

        [Headers("Authorization: Bearer")]
        [Get("/availableEvouchers")]
        Task<HttpResponseMessage> GetAvailableEvouchers(CancellationToken cancellationToken);

        /// <summary>
        /// Overloads GetAvailableEvouchers. This form adds the cardTypeId path segment; the other
        /// requests the bare /availableEvouchers route.
        /// </summary>
        [Headers("Authorization: Bearer")]
        [Get("/availableEvouchers/{cardTypeId}")]
        Task<HttpResponseMessage> GetAvailableEvouchers(int cardTypeId, CancellationToken cancellationToken);

        /// <summary>
        /// The list is sent as one JSON array body, so several vouchers go in a single request.
        /// </summary>
        [Headers("Authorization: Bearer")]
        [Post("/newEvoucher")]
        Task<HttpResponseMessage> NewEvoucher([Body] List<ApiEvoucherNew> vouchers, CancellationToken cancellationToken);

        [Headers("Authorization: Bearer")]
        [Post("/completeTransaction")]
        Task<HttpResponseMessage> EvoucherCompleteTransaction([Body] PostEvoucherCompleteTransaction transaction, CancellationToken cancellationToken);

        [Headers("Authorization: Bearer")]
        [Get("/myEvouchers")]
        Task<HttpResponseMessage> GetMyEvouchers(CancellationToken cancellationToken);

        [Headers("Authorization: Bearer")]
        [Get("/evouchers")]
        Task<HttpResponseMessage> GetAdminEvouchers(CancellationToken cancellationToken);

        /// <summary>
        /// Same /evouchers path as GetAdminEvouchers, with three fixed filters in the query string.
        /// </summary>
        [Headers("Authorization: Bearer")]
        [Get("/evouchers?includeExpired=false&hasCardAmount=true&includeOnlyCards=true")]
        Task<HttpResponseMessage> GetFilteredAdminEvouchers(CancellationToken cancellationToken);

        /// <summary>
        /// Sent under the Basic scheme, as is GetTenantConfiguration below.
        /// </summary>
        [Headers("Authorization: Basic")]
        [Get("/checkAppVersion")]
        Task<HttpResponseMessage> GetAppVersion(CancellationToken cancellationToken);

        /// <summary>
        /// The method name and the /passwordComplexity route differ. Callers use the method name,
        /// and the route decides what the server returns.
        /// </summary>
        [Headers("Authorization: Basic")]
        [Get("/passwordComplexity")]
        Task<HttpResponseMessage> GetTenantConfiguration(CancellationToken cancellationToken);

        [Headers("Authorization: Bearer")]
        [Get("/allowedDomainList")]
        Task<HttpResponseMessage> GetAllowedDomains(CancellationToken cancellationToken);

        /// <summary>
        /// productId fills the path. GetAllNutritionInformation below uses the bare /nutrition
        /// route with no id.
        /// </summary>
        [Headers("Authorization: Bearer")]
        [Get("/products/{productId}/nutrition")]
        Task<HttpResponseMessage> GetProductNutritionInformation(int productId, CancellationToken cancellationToken);

        [Headers("Authorization: Bearer")]
        [Get("/nutrition")]
        Task<HttpResponseMessage> GetAllNutritionInformation(CancellationToken cancellationToken);

        [Headers("Authorization: Bearer")]
        [Get("/products/{productId}/allergens")]
        Task<HttpResponseMessage> GetProductAllergenInformation(int productId, CancellationToken cancellationToken);

        [Headers("Authorization: Bearer")]
        [Get("/allergens")]
        Task<HttpResponseMessage> GetAllAllergenInformation(CancellationToken cancellationToken);

        /// <summary>
        /// The GET on /myFavouriteProducts. The POST, DELETE and PUT methods that follow act on the
        /// same resource, and the last two address an entry by favouriteId.
        /// </summary>
        [Headers("Authorization: Bearer")]
        [Get("/myFavouriteProducts")]
        Task<HttpResponseMessage> GetFavouriteProducts(CancellationToken cancellationToken);

        [Headers("Authorization: Bearer")]
        [Post("/myFavouriteProducts")]
        Task<HttpResponseMessage> AddToFavouriteProducts(ApiAddFavouriteProduct product, CancellationToken cancellationToken);

        /// <summary>
        /// A DELETE with no body. The entry is chosen by the favouriteId path segment.
        /// </summary>
        [Headers("Authorization: Bearer")]
        [Delete("/myFavouriteProducts/{favouriteId}")]
        Task<HttpResponseMessage> RemoveFromFavouriteProducts(int favouriteId, CancellationToken cancellationToken);

        [Headers("Authorization: Bearer")]
        [Put("/myFavouriteProducts/{favouriteId}")]
        Task<HttpResponseMessage> UpdateFavouriteProducts(int favouriteId, ApiAddFavouriteProduct product, CancellationToken cancellationToken);

        /// <summary>
        /// Takes a list and sends it as a JSON array, while UpdateUserAddress below sends a single
        /// PostAddUserAddress object.
        /// </summary>
        [Headers("Authorization: Bearer")]
        [Post("/userAddress")]
        Task<HttpResponseMessage> AddUserAddress([Body] List<PostAddUserAddress> address, CancellationToken cancellationToken);

        /// <summary>
        /// The body comes before addressId in the parameter list. Refit binds addressId into the
        /// path by name.
        /// </summary>
        [Headers("Authorization: Bearer")]
        [Put("/userAddress/{addressId}")]
        Task<HttpResponseMessage> UpdateUserAddress([Body] PostAddUserAddress address, int addressId, CancellationToken cancellationToken);

        [Headers("Authorization: Bearer")]
        [Delete("/userAddress/{addressId}")]
        Task<HttpResponseMessage> DeleteUserAddress(int addressId, CancellationToken cancellationToken);

        /// <summary>
        /// A PUT with no body. The address named by addressId in the path is the one made the
        /// default.
        /// </summary>
        [Headers("Authorization: Bearer")]
        [Put("/userAddress/default/{addressId}")]
        Task<HttpResponseMessage> SetDefaultUserAddress(int addressId, CancellationToken cancellationToken);

        [Headers("Authorization: Bearer")]
        [Get("/myAddresses")]
        Task<HttpResponseMessage> GetUserAddresses(CancellationToken cancellationToken);

        /// <summary>
        /// menuId fills the path, next to GetMenuCategoryTimes, which fetches per-category times by
        /// menuCategoryId.
        /// </summary>
        [Headers("Authorization: Bearer")]
        [Get("/menucategories/{menuId}")]
        Task<HttpResponseMessage> GetMenuCategoryByMenuId(int menuId, CancellationToken cancellationToken);
    }
}
