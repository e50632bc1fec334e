using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using Evvoto.Chupacabra.Models.Request;
using Evvoto.Chupacabra.Models.Response;
using Newtonsoft.Json;
using Polly;
using Refit;

namespace Evvoto.Chupacabra
{
    /// <summary>
    ///     Chupacabra Client Proxy for Reward Apps
    /// </summary>
    public class ChupacabraService : IChupacabraService
    {

        private IChupacabraApi _api;
        private HttpLoggingHandler _handler;
        private bool RefreshingToken;
        private const string RefreshGrantType = "refresh_token";
        private string ChannelId { get; set; }
        private string CardTypeId { get; set; }
        private string ApiUrl { get; set; }
        private const string GrantType = "password";

        /// <summary>
        ///     Initialises the ChupacabraService called before loading UI
        /// </summary>
        public IChupacabraService Init(string connection, string channelId, string cardTypeId, string urlBase, GetTokenResponse token = null)
        {
            ChannelId = channelId;
            CardTypeId = cardTypeId;
            ApiUrl = urlBase;
            var newHandler = new HttpClientHandler();
            // The validation callback is attached to the innermost handler. Every request made
            // through this client is checked by ServerCertificateCustomValidationCallback.
            newHandler.ServerCertificateCustomValidationCallback = ServerCertificateCustomValidationCallback;
            // HttpLoggingHandler sits in front of the HttpClientHandler and holds the Token built
            // from the connection value. SetSavedToken writes into this Token.
            _handler = new HttpLoggingHandler(new Token(connection), newHandler);
            // BaseAddress comes from urlBase. Relative routes declared on IChupacabraApi are
            // resolved against it, so a malformed urlBase throws UriFormatException here.
            var client = new HttpClient(_handler)
            {
                BaseAddress = new Uri(ApiUrl)
            };
            // Refit builds the IChupacabraApi implementation over this client, so all calls share
            // the handler chain above.
            _api = RestService.For<IChupacabraApi>(client, new RefitSettings(new NewtonsoftJsonContentSerializer()));
            // The saved token is optional. Without one, only unauthenticated calls or GetToken can
            // be made until a token is set.
            if (token != null)
            {
                SetSavedToken(token);
            }
            // Returns this instance so Init can be chained after construction.
            return this;
        }
        /// <summary>
        ///     Sets the the token if regenerating client
        /// </summary>
        public void SetSavedToken(GetTokenResponse token)
        {
            // Init must have run first, because _handler is only created there. Calling this
            // earlier throws a NullReferenceException.
            _handler.Token.Set(token);
        }
        /// <summary>
        ///     Used for saving the token whenever refreshed
        /// </summary>
        public Action<string> Saver { get; set; }
        /// <summary>
        ///     Called with the name of the SSL error when the server certificate is not valid
        /// </summary>
        public Action<string> SSLErrorHandler { get; set; }

        /// <summary>
        ///     Checks for recently updated tables
        /// </summary>
        public Task<string> ResourceUpdates(CancellationToken cancellationToken)
        {
            // Like every wrapper here, this returns the response body as a string and leaves
            // deserialization to the caller.
            Func<Task<HttpResponseMessage>> call = () => _api.ResourceUpdates(cancellationToken);
            return ExecuteApiCall(call);
        }

        /// <summary>
        ///     Registers a new user.
        /// </summary>
        public Task<string> Register(RegisterUserRequest user, CancellationToken cancellationToken)
        {
            // Registration goes through the same retry policies as every other call.
            Func<Task<HttpResponseMessage>> call = () => _api.Register(user, cancellationToken);
            return ExecuteApiCall(call);
        }
        
        /// <summary>
        ///     Gets the users token
        /// </summary>
        public async Task<string> GetToken(string userName, string password, CancellationToken cancellationToken)
        {
            // Signs in with the password grant. Token renewal later uses RefreshGrantType through
            // RefreshToken.
            var body = new GetTokenRequest(userName, password, GrantType);
            Func<Task<HttpResponseMessage>> call = () => _api.GetToken(body, cancellationToken);
            var result = await ExecuteApiCall(call);
            // The response is deserialized and applied to the handler first. Saver is then given
            // the same raw JSON, so the stored copy and the in-memory token match.
            var token = JsonConvert.DeserializeObject<GetTokenResponse>(result);
            SetSavedToken(token);
            // Saver is optional. With no Saver set, the token lives only in this instance.
            Saver?.Invoke(result);
            return result;
        }



        /// <summary>
        ///     Gets user details for the current user
        /// </summary>
        public Task<string> GetCurrentUser(CancellationToken cancellationToken)
        {
            Func<Task<HttpResponseMessage>> call = () => _api.GetCurrentUser(cancellationToken);
            return ExecuteApiCall(call);
        }

        /// <summary>
        ///     Edits user details for the current user
        /// </summary>
        public Task<string> PutCurrentUser(string user, CancellationToken cancellationToken)
        {
            // The JSON string is deserialized inside the delegate, so it is parsed again on every
            // attempt. A parse failure is neither an ApiException nor a refresh exception, so
            // neither policy retries it.
            Func<Task<HttpResponseMessage>> call = () => _api.PutCurrentUser(JsonConvert.DeserializeObject<ApiUser>(user), cancellationToken);
            return ExecuteApiCall(call);
        }

        /// <summary>
        ///     Gets detailed information on the authenticated user.
        /// </summary>
        public Task<string> GetUserInfo(CancellationToken cancellationToken)
        {
            Func<Task<HttpResponseMessage>> call = () => _api.GetUserInfo(cancellationToken);
            return ExecuteApiCall(call);
        }

        /// <summary>
        ///     Gets the available cards for the current user.
        /// </summary>
        public Task<string> GetMyCards(CancellationToken cancellationToken)
        {
            Func<Task<HttpResponseMessage>> call = () => _api.GetMyCards(cancellationToken);
            return ExecuteApiCall(call);
        }

        /// <summary>
        ///     Sending a forgot password request.
        /// </summary>
        public Task<string> ForgotPassword(string email, CancellationToken cancellationToken)
        {
            // Only the email is sent. The request object is built once and reused on every retry.
            var request = new PostForgotPassword()
            {
                Email = email
            };
            Func<Task<HttpResponseMessage>> call = () => _api.ForgotPassword(request, cancellationToken);
            return ExecuteApiCall(call);
        }

        /// <summary>
        ///     Change password for the current user
        /// </summary>
        public async Task<bool> ChangePassword(string oldPassword, string newPassword, CancellationToken cancellationToken)
        {
            var request = new PostChangePassword()
            {
                NewPassword = newPassword,
                OldPassword = oldPassword
            };
            // ChangePassword bypasses ExecuteApiCall. There is no retry and no token refresh, so
            // an expired sign-in shows up as a false result.
            var response = await _api.ChangePassword(request, cancellationToken);
            // Only a 200 response counts as success. Any other status, including other 2xx codes,
            // returns false.
            return response.StatusCode == HttpStatusCode.OK;
        }

        /// <summary>
        ///     Get transactions for a card for the specified date range.
        /// </summary>
        public Task<string> GetTransactions(int cardId, string startDate, string endDate, CancellationToken cancellationToken)
        {
            Func<Task<HttpResponseMessage>> call = () => _api.GetTransactions(cardId, startDate, endDate, cancellationToken);
            return ExecuteApiCall(call);
        }

        /// <summary>
        ///     Gets reward transactions for the specified date range.
        /// </summary>
        public Task<string> GetRewardTransactions(int cardId, string startDate, string endDate, CancellationToken cancellationToken)
        {
            Func<Task<HttpResponseMessage>> call = () => _api.GetRewardTransactions(cardId, startDate, endDate, cancellationToken);
            return ExecuteApiCall(call);
        }

        /// <summary>
        ///     Gets cardRequestCode for a card
        /// </summary>
        public Task<string> GetCardRequestCode(int cardId, CancellationToken cancellationToken)
        {
            Func<Task<HttpResponseMessage>> call = () => _api.GetCardRequestCode(cardId, cancellationToken);
            return ExecuteApiCall(call);
        }

        /// <summary>
        ///     Gets a points quote based on the type of promotion
        /// </summary>
        public Task<string> GetPointsEnquiry(GetPromotionTransactionPost transaction, CancellationToken cancellationToken)
        {
            Func<Task<HttpResponseMessage>> call = () => _api.GetPointsEnquiry(transaction, cancellationToken);
            return ExecuteApiCall(call);
        }

        /// <summary>
        ///     Gets a points quote based on the type of promotion
        /// </summary>
        public Task<string> SetPointsEnquiry(GetPromotionTransactionPost transaction, CancellationToken cancellationToken)
        {
            Func<Task<HttpResponseMessage>> call = () => _api.SetPointsEnquiry(transaction, cancellationToken);
            return ExecuteApiCall(call);
        }

        /// <summary>
        ///     Gets a promotion quote based on the type of promotion
        /// </summary>

        public Task<string> GetPromotionEnquiry(GetPromotionEnquiryPost promotion, CancellationToken cancellationToken)
        {
            Func<Task<HttpResponseMessage>> call = () => _api.GetPromotionEnquiry(promotion, cancellationToken);
            return ExecuteApiCall(call);
        }

        /// <summary>
        ///     Allocates a new card to the current user
        /// </summary>
        public Task<string> AllocateCard(int cardTypeId, CancellationToken cancellationToken)
        {
            // Uses the cardTypeId argument, not the CardTypeId passed to Init.
            var cardRequest = new ApiAllocateCardPost()
            {
                cardTypeId = cardTypeId
            };
            Func<Task<HttpResponseMessage>> call = () => _api.AllocateCard(cardRequest, cancellationToken);
            return ExecuteApiCall(call);
        }

        /// <summary>
        ///     Gets VerificationCode
        /// </summary>
        public Task<string> ActivationCode(string email, CancellationToken cancellationToken)
        {
            var activationCode = new ApiActivationCode()
            {
                email = email
            };
            Func<Task<HttpResponseMessage>> call = () => _api.ActivationCode(activationCode, cancellationToken);
            return ExecuteApiCall(call);
        }

        /// <summary>
        ///     Submits a point submission with a customer enrolment (if required)
        /// </summary>
        public Task<string> PromotionTransaction(GetPromotionTransactionPost transaction, CancellationToken cancellationToken)
        {
            Func<Task<HttpResponseMessage>> call = () => _api.PromotionTransaction(transaction, cancellationToken);
            return ExecuteApiCall(call);
        }


        /// <summary>
        ///     Remove Balance from card
        /// </summary>
        public Task<string> RemoveBalance(PostRemoveBalance removeBalance, int cardId, CancellationToken cancellationToken)
        {
            Func<Task<HttpResponseMessage>> call = () => _api.RemoveBalance(removeBalance, cardId, cancellationToken);
            return ExecuteApiCall(call);
        }

        /// <summary>
        ///     Get Cost Centre Codes
        /// </summary>
        public Task<string> GetCostCentreCodes(CancellationToken cancellationToken)
        {
            Func<Task<HttpResponseMessage>> call = () => _api.GetCostCentreCodes(cancellationToken);
            return ExecuteApiCall(call);
        }

        /// <summary>
        ///     Get contact methods
        /// </summary>
        public Task<string> GetContactMethods(CancellationToken cancellationToken)
        {
            Func<Task<HttpResponseMessage>> call = () => _api.GetContactMethods(cancellationToken);
            return ExecuteApiCall(call);
        }

        /// <summary>
        ///     Get cities
        /// </summary>
        public Task<string> GetCities(CancellationToken cancellationToken)
        {
            Func<Task<HttpResponseMessage>> call = () => _api.GetCities(cancellationToken);
            return ExecuteApiCall(call);
        }

        /// <summary>
        ///     Deletes the current users account
        /// </summary>
        public Task<string> DeleteAccount(CancellationToken cancellationToken)
        {
            Func<Task<HttpResponseMessage>> call = () => _api.DeleteAccount(cancellationToken);
            return ExecuteApiCall(call);
        }


        /// <summary>
        ///     Gets all Rewards available for the specified card id
        /// </summary>
        public Task<string> GetActiveRewards(int siteId, int cardId, CancellationToken cancellationToken)
        {
            Func<Task<HttpResponseMessage>> call = () => _api.GetActiveRewards(siteId, cardId, cancellationToken);
            return ExecuteApiCall(call);
        }

        /// <summary>
        ///     Get all Rewards quoted in points available for Redemption
        /// </summary>
        public Task<string> GetMobileRewards(CancellationToken cancellationToken)
        {
            Func<Task<HttpResponseMessage>> call = () => _api.GetMobileRewards(cancellationToken);
            return ExecuteApiCall(call);
        }

        /// <summary>
        ///     Get all Rewards linked to an reward Id
        /// </summary>
        public Task<string> GetRewardAttributes(int rewardId, CancellationToken cancellationToken)
        {
            Func<Task<HttpResponseMessage>> call = () => _api.GetRewardAttributes(rewardId, cancellationToken);
            return ExecuteApiCall(call);
        }

        /// <summary>
        ///     Gets reward for the linked cardId
        /// </summary>
        public Task<string> GetRewardsByCardId(int cardId, CancellationToken cancellationToken)
        {
            Func<Task<HttpResponseMessage>> call = () => _api.GetRewardsByCardId(cardId, cancellationToken);
            return ExecuteApiCall(call);
        }

        /// <summary>
        ///     Gets home sliders
        /// </summary>
        public Task<string> GetHomeReward(CancellationToken cancellationToken)
        {
            Func<Task<HttpResponseMessage>> call = () => _api.GetHomeReward(cancellationToken);
            return ExecuteApiCall(call);
        }

        /// <summary>
        ///     Gets locations
        /// </summary>
        public Task<string> GetLocations(CancellationToken cancellationToken)
        {
            Func<Task<HttpResponseMessage>> call = () => _api.GetLocations(cancellationToken);
            return ExecuteApiCall(call);
        }

        /// <summary>
        ///     Gets specific location by Id
        /// </summary>
        public Task<string> GetLocationById(int id, CancellationToken cancellationToken)
        {
            Func<Task<HttpResponseMessage>> call = () => _api.GetLocationById(id, cancellationToken);
            return ExecuteApiCall(call);
        }

        /// <summary>
        ///     Gets the buildings for a location
        /// </summary>
        public Task<string> GetBuildingsByLocation(int locationId, CancellationToken cancellationToken)
        {
            Func<Task<HttpResponseMessage>> call = () => _api.GetBuildingsByLocation(locationId, cancellationToken);
            return ExecuteApiCall(call);
        }

        /// <summary>
        ///     Gets the default location for a user
        /// </summary>
        public Task<string> GetLocationByUserId(int userId, CancellationToken cancellationToken)
        {
            Func<Task<HttpResponseMessage>> call = () => _api.GetLocationByUserId(userId, cancellationToken);
            return ExecuteApiCall(call);
        }

        /// <summary>
        ///     Get accociated sites
        /// </summary>
        public Task<string> GetSites(CancellationToken cancellationToken)
        {
            Func<Task<HttpResponseMessage>> call = () => _api.GetSites(cancellationToken);
            return ExecuteApiCall(call);
        }

        /// <summary>
        ///     Gets menu for ordering site
        /// </summary>
        public Task<string> GetMenu(int siteId, CancellationToken cancellationToken)
        {
            Func<Task<HttpResponseMessage>> call = () => _api.GetMenu(siteId, cancellationToken);
            return ExecuteApiCall(call);
        }

        /// <summary>
        ///     Gets menu for ordering site
        /// </summary>
        public Task<string> GetMenu(int siteId, string time, CancellationToken cancellationToken)
        {
            // Same as GetMenu(siteId) but passes a time string through to the API unchanged.
            Func<Task<HttpResponseMessage>> call = () => _api.GetMenu(siteId, time, cancellationToken);
            return ExecuteApiCall(call);
        }

        /// <summary>
        ///     Gets site opening times
        /// </summary>
        public Task<string> GetSiteTimes(int siteId, CancellationToken cancellationToken)
        {
            Func<Task<HttpResponseMessage>> call = () => _api.GetSiteTimes(siteId, cancellationToken);
            return ExecuteApiCall(call);
        }

        /// <summary>
        ///     Gets site delivery options
        /// </summary>
        public Task<string> GetSiteDeliveryOptions(int siteId, CancellationToken cancellationToken)
        {
            Func<Task<HttpResponseMessage>> call = () => _api.GetSiteDeliveryOptions(siteId, cancellationToken);
            return ExecuteApiCall(call);
        }

        /// <summary>
        ///     Checks if a delivery timeslot is available
        /// </summary>
        public Task<string> IsTimeSlotAvailable(ApiTimeSlot slot, int siteId, CancellationToken cancellationToken)
        {
            Func<Task<HttpResponseMessage>> call = () => _api.IsTimeSlotAvailable(slot, siteId, cancellationToken);
            return ExecuteApiCall(call);
        }

        /// <summary>
        ///     Get delivery locations
        /// </summary>
        public Task<string> GetDeliveryLocations(CancellationToken cancellationToken)
        {
            Func<Task<HttpResponseMessage>> call = () => _api.GetDeliveryLocations(cancellationToken);
            return ExecuteApiCall(call);
        }

        /// <summary>
        ///     Gets detailed information on the delivery location
        /// </summary>
        public Task<string> GetDeliveryLocationDetails(int deliveryLocationId, CancellationToken cancellationToken)
        {
            Func<Task<HttpResponseMessage>> call = () => _api.GetDeliveryLocationDetails(deliveryLocationId, cancellationToken);
            return ExecuteApiCall(call);
        }

        /// <summary>
        ///     Gets vat types
        /// </summary>
        public Task<string> GetVatTypes(CancellationToken cancellationToken)
        {
            Func<Task<HttpResponseMessage>> call = () => _api.GetVatTypes(cancellationToken);
            return ExecuteApiCall(call);
        }

        /// <summary>
        ///     Gets vat rates for a specific types
        /// </summary>
        public Task<string> GetVatRate(int id, CancellationToken cancellationToken)
        {
            Func<Task<HttpResponseMessage>> call = () => _api.GetVatRate(id, cancellationToken);
            return ExecuteApiCall(call);
        }

        /// <summary>
        ///     Gets menu category times
        /// </summary>
        public Task<string> GetMenuCategoryTimes(int menuCategoryId, CancellationToken cancellationToken)
        {
            Func<Task<HttpResponseMessage>> call = () => _api.GetMenuCategoryTimes(menuCategoryId, cancellationToken);
            return ExecuteApiCall(call);
        }

        /// <summary>
        /// Gets if a segment is linked to a card
        /// </summary>
        public Task<string> IsSegmentLinkedToCard(int segmentId, int cardId, CancellationToken cancellationToken)
        {
            Func<Task<HttpResponseMessage>> call = () => _api.IsSegmentLinkedToCard(segmentId, cardId, cancellationToken);
            return ExecuteApiCall(call);
        }

        /// <summary>
        ///     Get orders for the current user
        /// </summary>
        public Task<string> GetMyOrders(CancellationToken cancellationToken)
        {
            Func<Task<HttpResponseMessage>> call = () => _api.GetMyOrders(cancellationToken);
            return ExecuteApiCall(call);
        }

        /// <summary>
        ///     Gets order types
        /// </summary>
        public Task<string> GetOrderTypes(CancellationToken cancellationToken)
        {
            Func<Task<HttpResponseMessage>> call = () => _api.GetOrderTypes(cancellationToken);
            return ExecuteApiCall(call);
        }

        /// <summary>
        ///     Sends the checkout values to check the order is valid
        /// </summary>
        public Task<string> OrderVerify(ApiOrderCheckoutPost checkout, CancellationToken cancellationToken)
        {
            Func<Task<HttpResponseMessage>> call = () => _api.OrderVerify(checkout, cancellationToken);
            return ExecuteApiCall(call);
        }

        /// <summary>
        ///     Sends the checkout multiple values to check the order is valid
        /// </summary>
        public Task<string> OrderVerifyMultiple(List<ApiOrderCheckoutPost> checkout, CancellationToken cancellationToken)
        {
            Func<Task<HttpResponseMessage>> call = () => _api.OrderVerifyMultiple(checkout, cancellationToken);
            return ExecuteApiCall(call);
        }

        /// <summary>
        ///     Sends the checkout values to check the order is valid
        /// </summary>
        public Task<string> OrderVerify(ApiOrderCheckoutPost checkout, int varTypeId, CancellationToken cancellationToken)
        {
            // The varTypeId is passed alongside the checkout to the API.
            Func<Task<HttpResponseMessage>> call = () => _api.OrderVerify(checkout, varTypeId, cancellationToken);
            return ExecuteApiCall(call);
        }

        /// <summary>
        ///     Used to proccess the chekout and confirm your order once it's been verified
        /// </summary>
        public Task<string> OrderConfirm(ApiOrderPayment payment, string orderId, CancellationToken cancellationToken)
        {
            // Call this only after OrderVerify, using the orderId it returned, as the summary
            // describes.
            Func<Task<HttpResponseMessage>> call = () => _api.OrderConfirm(payment, orderId, cancellationToken);
            return ExecuteApiCall(call);
        }

        /// <summary>
        ///     Used to proccess the chekout and confirm your order once it's been verified
        /// </summary>
        public Task<string> OrderConfirmMultiple(ApiOrderPayment payment, string checkoutId, CancellationToken cancellationToken)
        {
            // The multiple-checkout counterpart of OrderConfirm, keyed by checkoutId from
            // OrderVerifyMultiple.
            Func<Task<HttpResponseMessage>> call = () => _api.OrderConfirmMultiple(payment, checkoutId, cancellationToken);
            return ExecuteApiCall(call);
        }

        /// <summary>
        ///     Gets order by order Id
        /// </summary>
        public Task<string> GetOrder(int orderId, CancellationToken cancellationToken)
        {
            Func<Task<HttpResponseMessage>> call = () => _api.GetOrder(orderId, cancellationToken);
            return ExecuteApiCall(call);
        }

        /// <summary>
        ///     Gets my credit cards
        /// </summary>
        public Task<string> GetMyCreditCards(CancellationToken cancellationToken)
        {
            Func<Task<HttpResponseMessage>> call = () => _api.GetMyCreditCards(cancellationToken);
            return ExecuteApiCall(call);
        }

        /// <summary>
        ///     Posts user credit card
        /// </summary>
        public Task<string> PostUserCreditCard(PostUserCreditCard card, CancellationToken cancellationToken)
        {
            Func<Task<HttpResponseMessage>> call = () => _api.PostUserCreditCard(card, cancellationToken);
            return ExecuteApiCall(call);
        }

        /// <summary>
        ///     Post user credit cart as default
        /// </summary>
        public Task<string> PostUserCreditCardAsDefault(int cardId, CancellationToken cancellationToken)
        {
            Func<Task<HttpResponseMessage>> call = () => _api.PostUserCreditCardAsDefault(cardId, cancellationToken);
            return ExecuteApiCall(call);
        }

        /// <summary>
        ///     Delete user credit card
        /// </summary>
        public Task<string> DeleteUserCreditCard(int cardId, CancellationToken cancellationToken)
        {
            Func<Task<HttpResponseMessage>> call = () => _api.DeleteUserCreditCard(cardId, cancellationToken);
            return ExecuteApiCall(call);
        }

        /// <summary>
        ///     Adds balance to a card
        /// </summary>
        public Task<string> PostAddBalance(ApiLoyaltyCardPayment payment, int cardId, CancellationToken cancellationToken)
        {
            Func<Task<HttpResponseMessage>> call = () => _api.PostAddBalance(payment, cardId, cancellationToken);
            return ExecuteApiCall(call);
        }

        /// <summary>
        ///     Gets Payment Configurations
        /// </summary>
        public Task<string> GetPaymentConfigurations(CancellationToken cancellationToken)
        {
            Func<Task<HttpResponseMessage>> call = () => _api.GetPaymentConfigurations(cancellationToken);
            return ExecuteApiCall(call);
        }

        /// <summary>
        ///     Gets feedback types
        /// </summary>
        public Task<string> GetFeedbackTypes(CancellationToken cancellationToken)
        {
            Func<Task<HttpResponseMessage>> call = () => _api.GetFeedbackTypes(cancellationToken);
            return ExecuteApiCall(call);
        }

        /// <summary>
        ///     Posts feedback
        /// </summary>
        public Task<string> PostFeedback(int feedbackId, string message, CancellationToken cancellationToken)
        {
            // The feedback body is built once and reused on every retry.
            var postFeedback = new PostFeedback()
            {
                FeedbackTypeId = feedbackId,
                Body = message
            };
            Func<Task<HttpResponseMessage>> call = () => _api.PostFeedback(postFeedback, cancellationToken);
            return ExecuteApiCall(call);
        }

        /// <summary>
        ///     Gets available evouchers base on the tenancy's card type
        /// </summary>
        public Task<string> GetAvailableEvouchers(CancellationToken cancellationToken)
        {
            Func<Task<HttpResponseMessage>> call = () => _api.GetAvailableEvouchers(cancellationToken);
            return ExecuteApiCall(call);
        }

        /// <summary>
        ///     Gets available vouchers by card type
        /// </summary>
        public Task<string> GetAvailableEvouchers(int cardTypeId, CancellationToken cancellationToken)
        {
            // The overload with cardTypeId filters by the given type instead of the tenancy's.
            Func<Task<HttpResponseMessage>> call = () => _api.GetAvailableEvouchers(cardTypeId, cancellationToken);
            return ExecuteApiCall(call);
        }

        /// <summary>
        ///     Posts new evoucher for the authenticated user
        /// </summary>
        public Task<string> NewEvoucher(List<ApiEvoucherNew> vouchers, CancellationToken cancellationToken)
        {
            Func<Task<HttpResponseMessage>> call = () => _api.NewEvoucher(vouchers, cancellationToken);
            return ExecuteApiCall(call);
        }

        /// <summary>
        ///     Completes the eVoucher transaction
        /// </summary>
        public Task<string> EvoucherCompleteTransaction(PostEvoucherCompleteTransaction transaction, CancellationToken cancellationToken)
        {
            Func<Task<HttpResponseMessage>> call = () => _api.EvoucherCompleteTransaction(transaction, cancellationToken);
            return ExecuteApiCall(call);
        }

        /// <summary>
        ///     Gets evouchers for the authenticated user
        /// </summary>
        public Task<string> GetMyEvouchers(CancellationToken cancellationToken)
        {
            Func<Task<HttpResponseMessage>> call = () => _api.GetMyEvouchers(cancellationToken);
            return ExecuteApiCall(call);
        }

        /// <summary>
        ///     Gets all available vouchers
        /// </summary>
        public Task<string> GetAdminEvouchers(CancellationToken cancellationToken)
        {
            Func<Task<HttpResponseMessage>> call = () => _api.GetAdminEvouchers(cancellationToken);
            return ExecuteApiCall(call);
        }

        /// <summary>
        ///     Gets all available vouchers
        /// </summary>
        public Task<string> GetFilteredAdminEvouchers(CancellationToken cancellationToken)
        {
            Func<Task<HttpResponseMessage>> call = () => _api.GetFilteredAdminEvouchers(cancellationToken);
            return ExecuteApiCall(call);
        }

        /// <summary>
        ///     Gets the latest app version
        /// </summary>
        public Task<string> GetAppVersion(CancellationToken cancellationToken)
        {
            Func<Task<HttpResponseMessage>> call = () => _api.GetAppVersion(cancellationToken);
            return ExecuteApiCall(call);
        }

        /// <summary>
        ///     Gets the tenancy configuration
        /// </summary>
        public Task<string> GetTenantConfiguration(CancellationToken cancellationToken)
        {
            Func<Task<HttpResponseMessage>> call = () => _api.GetTenantConfiguration(cancellationToken);
            return ExecuteApiCall(call);
        }

        /// <summary>
        ///     Gets the allowed domains
        /// </summary>
        public Task<string> GetAllowedDomains(CancellationToken cancellationToken)
        {
            Func<Task<HttpResponseMessage>> call = () => _api.GetAllowedDomains(cancellationToken);
            return ExecuteApiCall(call);
        }

        /// <summary>
        ///     Gets detailed nutritional information for a single product.
        /// </summary>
        public Task<string> GetProductNutritionInformation(int productId, CancellationToken cancellationToken)
        {
            Func<Task<HttpResponseMessage>> call = () => _api.GetProductNutritionInformation(productId, cancellationToken);
            return ExecuteApiCall(call);
        }

        /// <summary>
        ///     Gets detailed allergen information for a single product.
        /// </summary>
        public Task<string> GetProductAllergenInformation(int productId, CancellationToken cancellationToken)
        {
            Func<Task<HttpResponseMessage>> call = () => _api.GetProductAllergenInformation(productId, cancellationToken);
            return ExecuteApiCall(call);
        }

        /// <summary>
        ///     Gets detailed nutritional information for all products.
        /// </summary>
        public Task<string> GetAllNutritionInformation(CancellationToken cancellationToken)
        {
            Func<Task<HttpResponseMessage>> call = () => _api.GetAllNutritionInformation(cancellationToken);
            return ExecuteApiCall(call);
        }

        /// <summary>
        ///     Gets detailed allergen information for all products.
        /// </summary>
        public Task<string> GetAllAllergenInformation(CancellationToken cancellationToken)
        {
            Func<Task<HttpResponseMessage>> call = () => _api.GetAllAllergenInformation(cancellationToken);
            return ExecuteApiCall(call);
        }

        /// <summary>
        ///     Gets user's favourite products
        /// </summary>
        public Task<string> GetFavouriteProducts(CancellationToken cancellationToken)
        {
            Func<Task<HttpResponseMessage>> call = () => _api.GetFavouriteProducts(cancellationToken);
            return ExecuteApiCall(call);
        }

        /// <summary>
        ///     Adds product to user's favourites
        /// </summary>
        public Task<string> AddToFavouriteProducts(ApiAddFavouriteProduct product, CancellationToken cancellationToken)
        {
            Func<Task<HttpResponseMessage>> call = () => _api.AddToFavouriteProducts(product, cancellationToken);
            return ExecuteApiCall(call);
        }

        /// <summary>
        ///     Removes product from user's favourites
        /// </summary>
        public Task<string> RemoveFromFavouriteProducts(int favoriteId, CancellationToken cancellationToken)
        {
            Func<Task<HttpResponseMessage>> call = () => _api.RemoveFromFavouriteProducts(favoriteId, cancellationToken);
            return ExecuteApiCall(call);
        }

        /// <summary>
        ///     Edits user's favourites
        /// </summary>
        public Task<string> UpdateFavouriteProducts(int favouriteId, ApiAddFavouriteProduct product, CancellationToken cancellationToken)
        {
            Func<Task<HttpResponseMessage>> call = () => _api.UpdateFavouriteProducts(favouriteId, product, cancellationToken);
            return ExecuteApiCall(call);
        }

        /// <summary>
        ///     Adds user addresses
        /// </summary>
        public Task<string> AddUserAddress(List<PostAddUserAddress> address, CancellationToken cancellationToken)
        {
            Func<Task<HttpResponseMessage>> call = () => _api.AddUserAddress(address, cancellationToken);
            return ExecuteApiCall(call);
        }

        /// <summary>
        ///     Updates user address
        /// </summary>
        public Task<string> UpdateUserAddress(PostAddUserAddress address, int addressId, CancellationToken cancellationToken)
        {
            Func<Task<HttpResponseMessage>> call = () => _api.UpdateUserAddress(address, addressId, cancellationToken);
            return ExecuteApiCall(call);
        }

        /// <summary>
        ///     Deletes user's address
        /// </summary>
        public Task<string> DeleteUserAddress(int addressId, CancellationToken cancellationToken)
        {
            Func<Task<HttpResponseMessage>> call = () => _api.DeleteUserAddress(addressId, cancellationToken);
            return ExecuteApiCall(call);
        }

        /// <summary>
        ///     Sets the address that is to be used as the DEFAULT delivery address when pre-populating orders.
        /// </summary>
        public Task<string> SetDefaultUserAddress(int addressId, CancellationToken cancellationToken)
        {
            Func<Task<HttpResponseMessage>> call = () => _api.SetDefaultUserAddress(addressId, cancellationToken);
            return ExecuteApiCall(call);
        }

        /// <summary>
        ///     Gets all the addresses that exist for the authenticated User.
        /// </summary>
        public Task<string> GetUserAddresses(CancellationToken cancellationToken)
        {
            Func<Task<HttpResponseMessage>> call = () => _api.GetUserAddresses(cancellationToken);
            return ExecuteApiCall(call);
        }

        /// <summary>
        ///     Gets the menu categories relating to a menu ID. Returns the categories relevant to a site.
        /// </summary>
        public Task<string> GetMenuCategoryByMenuId(int menuId, CancellationToken cancellationToken)
        {
            Func<Task<HttpResponseMessage>> call = () => _api.GetMenuCategoryByMenuId(menuId, cancellationToken);
            return ExecuteApiCall(call);
        }

        /// <summary>
        ///     Catches, refreshes and recalls the api if the key expires
        /// </summary>
        internal async Task<string> ExecuteApiCall(Func<Task<HttpResponseMessage>> method)
        {
            // Retry policy for expired sign-ins. On each ChupacabraRefreshNeededException it
            // refreshes the token before trying again, for up to 10 retries. The refresh runs with
            // CancellationToken.None, so cancelling the original call does not abort a refresh
            // that has started.
            var refreshPolicy = Policy.Handle<ChupacabraRefreshNeededException>()
                .RetryAsync(10, async (ex, retries) => await RefreshToken(CancellationToken.None)
                );

            // Retry policy for other API failures. It retries up to 3 times with a fixed 300 ms
            // pause between attempts.
            var retryPolicy = Policy.Handle<ApiException>()
                .RetryAsync(3, async (exception, retryCount) =>
                {
                    // The pause does not observe the caller's cancellation token, so a cancelled
                    // call can still wait out the current delay.
                    await Task.Delay(300).ConfigureAwait(false);
                });

            // The refresh policy wraps the retry policy, so each refresh attempt gets its own 3
            // retries. In the worst case that is 11 outer attempts × 4 inner attempts = 44
            // invocations of the call. The method delegate is invoked again on every attempt,
            // which is why callers pass a factory instead of a started task. Each new request then
            // goes out with whatever token is current after a refresh.
            return await refreshPolicy.WrapAsync(retryPolicy)
                .ExecuteAsync(async () => await (await method.Invoke()).Resolve());
        }

        /// <summary>
        ///     Refreshes the token
        /// </summary>
        internal async Task RefreshToken(CancellationToken cancellationToken)
        {
            // RefreshToken sends its own request through ExecuteApiCall. That request can itself
            // raise the refresh exception and re-enter here. The flag makes the nested entry
            // return at once, so only one refresh request is in flight through this path.
            if (!RefreshingToken)
            {
                RefreshingToken = true;
                try
                {
                    Func<Task<HttpResponseMessage>> call = () => _api.RefreshToken(cancellationToken);
                    // The refresh request uses the same retry and refresh policies as any other call.
                    var response = await ExecuteApiCall(call);
                    var token = JsonConvert.DeserializeObject<GetTokenResponse>(response);
                    // The new token is stored on the handler before the caller's retry runs, so the
                    // retried request carries it.
                    SetSavedToken(token);
                    // Saver receives the raw JSON response rather than the deserialized object. This
                    // lets the app persist it and pass it back later through Init or SetSavedToken.
                    Saver?.Invoke(response);
                }
                finally
                {
                    // A failed refresh (the user must log in again) must not block later ones.
                    RefreshingToken = false;
                }
            }
        }
        /// <summary>
        ///     Checks for the SSL Certificate and triggers the act on error event
        /// </summary>
        internal bool ServerCertificateCustomValidationCallback(HttpRequestMessage message,
            X509Certificate2 certificate, X509Chain chain, SslPolicyErrors policy)
        {
            var error = "";
            // Only an exact match with one of these three values produces a named error for
            // SSLErrorHandler.
            switch (policy)
            {
                case SslPolicyErrors.RemoteCertificateChainErrors:
                    error = "RemoteCertificateChainErrors";
                    break;
                case SslPolicyErrors.RemoteCertificateNameMismatch:
                    error = "RemoteCertificateNameMismatch";
                    break;
                case SslPolicyErrors.RemoteCertificateNotAvailable:
                    error = "RemoteCertificateNotAvailable";
                    break;
            }
            // SSLErrorHandler is invoked only when a name was matched. It is optional, and a null
            // handler is skipped.
            if (!string.IsNullOrEmpty(error))
            {
                SSLErrorHandler?.Invoke(error);
            }
            // The connection is accepted only when there are no policy errors at all. Invoking
            // SSLErrorHandler does not change that outcome.
            return policy == SslPolicyErrors.None;
        }
    }
}
