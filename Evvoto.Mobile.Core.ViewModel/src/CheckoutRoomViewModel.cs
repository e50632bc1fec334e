using System.Threading.Tasks;
using Evvoto.Mobile.Core.Interfaces;
using Splat;

namespace Evvoto.Mobile.Core.ViewModel
{
    /// <summary>
    /// Checkout of an order brought to a room: like the collection checkout, at the basket's preferred time.
    /// </summary>
    public class CheckoutRoomViewModel : BaseCheckoutViewModel
    {
        protected override Task Verify(PaymentType paymentType)
        {
            return BasketService.Verify(paymentType, BasketService.PreferredTimeObject);
        }

        protected override Task Confirm() => BasketService.Confirm(" ");
    }
}
