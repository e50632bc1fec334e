/*
 * Reports a finished card payment for a newly created e-voucher to the service and, when the
 * service confirms it, refreshes the user's cached voucher list. Execute first has Parse merge the
 * payment result, the default saved payment card and the current user into one request, then posts
 * it. Success means the reply's transaction reference matches the one on the voucher passed in.
 * Any other reply, or an empty body, gives false and leaves the cache alone. Services come from
 * the constructor or, when not passed, from the Splat locator.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Evvoto.Chupacabra;
using Evvoto.Chupacabra.Models.Request;
using Evvoto.Mobile.Core.Interfaces;
using Evvoto.Mobile.Core.Models;
using Evvoto.Mobile.Core.Models.Api;
using Newtonsoft.Json;
using Splat;
using ApiEvoucherNew = Evvoto.Mobile.Core.Models.Api.ApiEvoucherNew;

namespace Evvoto.Mobile.Core.Features
{
    public class FeatureEvoucherCompleteTransaction : CancellableFeature, IFeatureEvoucherCompleteTransaction
    {
        private readonly IChupacabraService _chupacabraService;
        private readonly ICacheService _cacheService;
        private readonly IUserService _userService;
        private readonly IPaymentEvoucherService _paymentService;

        public FeatureEvoucherCompleteTransaction(IChupacabraService chupacabraService = null,
            ICacheService cacheService = null, IUserService userService = null,
            IPaymentEvoucherService paymentService = null)
        {
            _chupacabraService = chupacabraService ?? Locator.Current.GetService<IChupacabraService>();
            _cacheService = cacheService ?? Locator.Current.GetService<ICacheService>();
            _userService = userService ?? Locator.Current.GetService<IUserService>();
            _paymentService = paymentService ?? Locator.Current.GetService<IPaymentEvoucherService>();
        }

        public async Task<bool> Execute(ApiOrderPayResult payResult, ApiEvoucherNew evoucher)
        {
            var complete = await Parse(payResult, evoucher);
            var json = JsonConvert.SerializeObject(complete);
            var completeTransaction = await _chupacabraService.EvoucherCompleteTransaction(complete, CancellationToken.Token);
            if (string.IsNullOrEmpty(completeTransaction)) return false;

            var response = JsonConvert.DeserializeObject<ApiEvoucherCompleteTransaction>(completeTransaction);
            // Matching against the voucher's own reference ties the reply to this purchase; a
            // reply carrying another reference counts as failure.
            if (response != null && response.transactionRef.Equals(evoucher.evoucher.transactionRef))
            {
                // The user's list is dropped first and then requested again through the cache with
                // GetMyEvouchers as the fetch, so the stored list is rebuilt after the purchase.
                _cacheService.Delete(CacheKeys.UserEvouchers(_userService.UserId));
                await _cacheService.GetOrFetchLatest<List<ApiEvoucherUserDetails>>(CacheKeys.UserEvouchers(_userService.UserId),
                    () => _chupacabraService.GetMyEvouchers(CancellationToken.Token), null,"", DateTimeOffset.UtcNow);
                return true;
            }

            return false;
        }

        private async Task<PostEvoucherCompleteTransaction> Parse(ApiOrderPayResult payResult,
            ApiEvoucherNew evoucher)
        {
            // Card type and last digits are taken from the default payment method, not from the
            // pay result.
            var paymentSelected = await _paymentService.GetDefault();
            // A user missing from the cache is read from the server.
            var user = _userService.GetCurrent()
                ?? JsonConvert.DeserializeObject<ApiCurrentUser>(await _chupacabraService.GetCurrentUser(CancellationToken.Token));
            // Gateway, merchant and payment method are fixed values. The result text is
            // upper-cased, so "Success" is sent as "SUCCESS". The pay result's transaction id goes
            // out as paymentId and its payment reference as transactionPaymentRef.
            return new PostEvoucherCompleteTransaction
            {
                amount = payResult.amount,
                cardType = paymentSelected.cardType,
                lastDigits = paymentSelected.lastDigits,
                merchantId = "judo",
                paidBy = user.email,
                paymentGateway = "JUDO",
                paymentId = payResult.transactionId,
                paymentMethod = "CARD",
                reason = payResult.reason,
                result = payResult.result.ToUpper(),
                transactionRef = evoucher.evoucher.transactionRef,
                transactionPaymentRef = payResult.paymentReference
            };
        }
    }
}
