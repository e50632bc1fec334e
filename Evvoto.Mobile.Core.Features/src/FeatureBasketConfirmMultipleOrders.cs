/*
 * Confirms a checkout that covers several orders after a payment has been made. It builds one
 * payment record from the payment result, the default stored card, the site's delivery option and
 * the basket's payment type. That record is posted to the server against the checkout id from the
 * multiple-order verify step. The reply is then deserialized as ApiMultiplePaidOrder.
 */
using System.Threading.Tasks;
using Evvoto.Chupacabra;
using Evvoto.Mobile.Core.Interfaces;
using Evvoto.Mobile.Core.Models.Api;
using Newtonsoft.Json;
using Splat;
using ApiOrderPayment = Evvoto.Chupacabra.Models.Request.ApiOrderPayment;

namespace Evvoto.Mobile.Core.Features
{
	public class FeatureBasketConfirmMultipleOrders : CancellableFeature, IFeatureBasketConfirmMultipleOrders
	{
		readonly IChupacabraService _chupacabraService;
		readonly IPaymentService _paymentService;
		readonly ISiteService _siteService;
		readonly IBasketService _basketService;
		public FeatureBasketConfirmMultipleOrders(IChupacabraService chupacabraService = null,
			IPaymentService paymentService = null, ISiteService siteService = null,
			IBasketService basketService = null)
		{
			_chupacabraService = chupacabraService ?? Locator.Current.GetService<IChupacabraService>();
			_paymentService = paymentService ?? Locator.Current.GetService<IPaymentService>();
			_siteService = siteService ?? Locator.Current.GetService<ISiteService>();
			_basketService = basketService ?? Locator.Current.GetService<IBasketService>();
		}

		/// <summary>
		/// Callers must have a payment result and a completed verify, since the checkout id comes
		/// from verify and the amount, date and references come from result; extraInfo defaults to
		/// a single space.
		/// </summary>
		public async Task<ApiMultiplePaidOrder> Execute(ApiOrderPayResult result, ApiMultipleOrderVerify verify, string extraInfo = " ")
		{
			// When there is no default card, the card type and last digits are sent as empty
			// strings, not null.
			var c = await _paymentService.GetDefault();

			var p = new ApiOrderPayment
			{
				amount = result.amount,
				date = result.date,
				merchantId = "judo",
				paymentGateway = "JUDO",
				paymentId = result.paymentReference,
				paymentMethod = PaymentMethod(),
				reason = result.reason,
				result = result.result,
				transactionId = result.transactionId,
				cardType = c == null ? "" : c.cardType,
				lastDigits = c == null ? "" : c.lastDigits,
				orderTypeId = _siteService.DeliveryOption,
				orderTypeInfo = extraInfo,
			};

			// The confirmation is tied to verify.checkoutId, so a verify from a different checkout
			// would confirm the wrong orders.
			var order = await _chupacabraService.OrderConfirmMultiple(p, verify.checkoutId, CancellationToken.Token);
			return JsonConvert.DeserializeObject<ApiMultiplePaidOrder>(order);
		}

		/// <summary>
		/// Maps the basket's payment type to the method string that is sent: POINTS and BALANCE
		/// keep their names, and any other type is sent as CARD.
		/// </summary>
		private string PaymentMethod()
		{
			switch (_basketService.PaymentType)
			{
				case PaymentType.POINTS:
					return "POINTS";
				case PaymentType.BALANCE:
					return "BALANCE";
				default:
					return "CARD";
			}
		}
	}
}
