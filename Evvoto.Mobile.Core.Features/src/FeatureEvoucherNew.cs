/*
 * Creates a new e-voucher order on the service for an offered voucher and returns the first
 * created record. Execute gets the current user from the user service or, failing that, from the
 * server, then has Evouchers build a one-item request from the voucher's configuration and that
 * user. The returned record is the type that FeatureEvoucherCompleteTransaction.Execute takes, and
 * there its nested transaction reference is compared with the payment reply.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Evvoto.Chupacabra;
using Evvoto.Chupacabra.Models.Request;
using Evvoto.Mobile.Core.Interfaces;
using Evvoto.Mobile.Core.Models.Api;
using Newtonsoft.Json;
using Splat;
using ApiEvoucherNew = Evvoto.Mobile.Core.Models.Api.ApiEvoucherNew;
using RequestEvoucherNew = Evvoto.Chupacabra.Models.Request.ApiEvoucherNew;

namespace Evvoto.Mobile.Core.Features
{
    public class FeatureEvoucherNew : CancellableFeature, IFeatureEvoucherNew
    {
        private readonly IChupacabraService _chupacabraService;
        private readonly ICacheService _cacheService;
        private readonly IUserService _userService;

        public FeatureEvoucherNew(IChupacabraService chupacabraService = null, ICacheService cacheService = null, IUserService userService = null)
        {
            _chupacabraService = chupacabraService ?? Locator.Current.GetService<IChupacabraService>();
            _cacheService = cacheService ?? Locator.Current.GetService<ICacheService>();
            _userService = userService ?? Locator.Current.GetService<IUserService>();
        }

        public async Task<ApiEvoucherNew> Execute(ApiEvoucher evoucher)
        {
            // A user missing from the cache is read from the server.
            var request = Evouchers(evoucher, _userService.GetCurrent()
                ?? JsonConvert.DeserializeObject<ApiCurrentUser>(await _chupacabraService.GetCurrentUser(CancellationToken.Token)));
            // The request list always holds exactly one entry, built by Evouchers.
            var evoucherNew = await _chupacabraService.NewEvoucher(request, CancellationToken.Token);
            // Returns null if the server returns an empty list; an empty or null body also
            // yields null.
            if (string.IsNullOrEmpty(evoucherNew))
                return null;
            return JsonConvert.DeserializeObject<List<ApiEvoucherNew>>(evoucherNew)?.FirstOrDefault();
        }

        /// <summary>
        /// Maps the voucher's configured price to amount and its description to message. The same
        /// user is added as two persons, identical except that the first has addressTypeId 1 and
        /// the second 2; every address field is blank.
        /// </summary>
        private List<RequestEvoucherNew> Evouchers(ApiEvoucher evoucher, ApiCurrentUser user)
        {
            return new List<RequestEvoucherNew>()
            {
                new RequestEvoucherNew
                {
                    // Terms are marked as agreed and the transaction reference is left empty;
                    // deliveryOptionId 1 and nPeople 1 are fixed.
                    agreedTC = true,
                    transactionRef = "",
                    amount = evoucher.configuration.price,
                    cardTypeId = evoucher.cardTypeId,
                    deliveryOptionId = 1,
                    message = evoucher.configuration.description,
                    nPeople = 1,
                    persons = new[]
                    {
                        new ApiEvoucherPerson
                        {
                            // Only the user's email and names are filled in on each person.
                            addressLine1 = "",
                            addressLine2 = "",
                            addressTypeId = 1,
                            city = "",
                            country = "",
                            county = "",
                            email = user.email,
                            firstName = user.firstName,
                            lastName = user.lastName,
                            postCode = ""
                        },
                        new ApiEvoucherPerson
                        {
                            addressLine1 = "",
                            addressLine2 = "",
                            addressTypeId = 2,
                            city = "",
                            country = "",
                            county = "",
                            email = user.email,
                            firstName = user.firstName,
                            lastName = user.lastName,
                            postCode = ""
                        }
                    },
                }
            };
        }
    }
}
