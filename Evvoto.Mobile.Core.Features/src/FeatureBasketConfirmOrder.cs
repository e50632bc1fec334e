/*
 * Confirms a single verified order after payment. It combines the payment result, the default
 * stored card, the site's delivery option and the basket's payment type into a payment record, and
 * adds the selected cost centre when paying by cost centre. The record is posted to the server
 * against the verify step's checkout id. The reply is then deserialized leniently, and a parse
 * failure is reported to the app centre service instead of being thrown.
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
	public class FeatureBasketConfirmOrder : CancellableFeature, IFeatureBasketConfirmOrder
	{
		readonly IChupacabraService _chupacabraService;
		readonly IPaymentService _paymentService;
		readonly ISiteService _siteService;
		readonly IBasketService _basketService;
		readonly IAppCenterService _appCenterService;
		readonly IUserCostCodeService _userCostCodeService;
		public FeatureBasketConfirmOrder(IChupacabraService chupacabraService = null,
			IPaymentService paymentService = null, ISiteService siteService = null,
			IBasketService basketService = null, IAppCenterService appCenterService = null,
			IUserCostCodeService userCostCodeService = null)
		{
			_chupacabraService = chupacabraService ?? Locator.Current.GetService<IChupacabraService>();
			_paymentService = paymentService ?? Locator.Current.GetService<IPaymentService>();
			_siteService = siteService ?? Locator.Current.GetService<ISiteService>();
			_basketService = basketService ?? Locator.Current.GetService<IBasketService>();
			_appCenterService = appCenterService ?? Locator.Current.GetService<IAppCenterService>();
			_userCostCodeService = userCostCodeService ?? Locator.Current.GetService<IUserCostCodeService>();
		}

		/// <summary>
		/// Callers must handle a null result, which means the server reply could not be parsed; a
		/// failure inside OrderConfirm itself is not caught and propagates to the caller.
		/// </summary>
		public async Task<ApiPaidOrder> Execute(ApiOrderPayResult result, ApiOrderVerify verify, string extraInfo = " ")
		{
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
				orderTypeInfo = extraInfo
			};

			// For cost centre payments, SelectedCostCode must already be chosen, otherwise reading
			// CostCentreId throws before the order is sent.
			if (_basketService.PaymentType.Equals(PaymentType.COSTCENTRE))
				p.costCentreId = _userCostCodeService.SelectedCostCode.CostCentreId;

			// Confirmation is keyed on the checkout id from the verify step, so verify must run
			// first.
			var order = await _chupacabraService.OrderConfirm(p, verify.checkoutId, CancellationToken.Token);
			try
			{
				// Ignoring null values and unknown members lets a reply that has extra or missing
				// fields still parse, instead of throwing.
				var serializer = new JsonSerializerSettings
				{
					NullValueHandling = NullValueHandling.Ignore,
					MissingMemberHandling = MissingMemberHandling.Ignore
				};

				return JsonConvert.DeserializeObject<ApiPaidOrder>(order, serializer);
			}
			catch(System.Exception e)
			{
				// The exception is reported, and null is returned so the UI flow can continue
				// without crashing.
				_appCenterService.GenerateReport(e);
				return null;
			}
		}

		/// <summary>
		/// Unlike the multiple-order version, COSTCENTRE is sent under its own name; POINTS and
		/// BALANCE also keep their names, and every other type becomes CARD.
		/// </summary>
		private string PaymentMethod()
		{
			switch (_basketService.PaymentType)
			{
				case PaymentType.POINTS:
					return "POINTS";
				case PaymentType.BALANCE:
					return "BALANCE";
				case PaymentType.COSTCENTRE:
					return "COSTCENTRE";
				default:
					return "CARD";
			}
		}
	}
}
