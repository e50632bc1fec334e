/*
 * Asks the remote service whether a time slot can take the basket, sending its product ids, the
 * slot as UTC hours and minutes, and its item count. An empty JSON array reply counts as
 * available.
 */
using System.Linq;
using System.Threading.Tasks;
using Evvoto.Chupacabra;
using Evvoto.Chupacabra.Models.Request;
using Evvoto.Mobile.Core.Interfaces;
using Evvoto.Mobile.Core.Models;
using DynamicData;
using Splat;

namespace Evvoto.Mobile.Core.Features
{
    public class FeatureBasketIsTimeSlotAvailable : CancellableFeature, IFeatureBasketIsTimeSlotAvailable
    {
        private readonly IChupacabraService _chupacabraService;
        private readonly IUserService _userService;

        public FeatureBasketIsTimeSlotAvailable(IChupacabraService chupacabraService = null, IUserService userService = null)
        {
            _chupacabraService = chupacabraService ?? Locator.Current.GetService<IChupacabraService>();
            _userService = userService ?? Locator.Current.GetService<IUserService>();
        }

        /// <summary>
        /// Distinct runs on the products before the ids are projected, so repeated ids stay unless
        /// the products themselves compare equal. A local time of 14:30 at UTC+1 is sent as 13:30.
        /// </summary>
        public async Task<bool> Execute(SourceCache<BasketProduct, string> products, System.DateTime dateTime)
        {
            var m = new ApiTimeSlot
            {
                productId = products.Items.Distinct().Select(p => p.ProductId).ToArray(),
                timeSlot = dateTime.ToUniversalTime().ToString("HH:mm"),
                numberItems = products.Count
            };

            var response = await _chupacabraService.IsTimeSlotAvailable(m, _userService.SiteId, CancellationToken.Token);
            // Any other reply means unavailable, even an empty array written with different
            // spacing.
            return response.Equals(@"[]");
        }
    }
}
