/*
 * Exposes every basket feature as a property of one object, so callers can reach each basket
 * operation through IBasketFeatures. No feature is held in a field: each getter asks Splat's
 * Locator.Current for its interface at the moment it is read. Whether two reads return the same
 * instance depends on how that interface was registered with the locator. If nothing is registered
 * for an interface, its property yields null rather than throwing, so registration must happen
 * before these properties are used.
 */
using Evvoto.Mobile.Core.Interfaces;
using Evvoto.Mobile.Core.Services.User;
using Splat;

namespace Evvoto.Mobile.Core.Features
{

	/// <summary>
	/// Every member resolves lazily from the service locator, so this class keeps no state and can
	/// be created at any time, even before the features it exposes are registered.
	/// </summary>
	public class BasketFeatures : IBasketFeatures
	{
		#region IBasketFeatures implementation

		/// <summary>
		/// Reading a property twice performs two locator lookups; a caller that needs one feature
		/// object across several steps should keep the returned reference.
		/// </summary>
		public IFeatureBasketLoad Load => Locator.Current.GetService<IFeatureBasketLoad>();

		public IFeatureBasketAdd Add => Locator.Current.GetService<IFeatureBasketAdd>();

		public IFeatureBasketRemove Remove => Locator.Current.GetService<IFeatureBasketRemove>();

		public IFeatureBasketGetPoints GetPoints => Locator.Current.GetService<IFeatureBasketGetPoints>();

		public IFeatureBasketGetPromotionEnquiry GetPromotionEnquiry => Locator.Current.GetService<IFeatureBasketGetPromotionEnquiry>();

		public IFeatureBasketVerify Verify => Locator.Current.GetService<IFeatureBasketVerify>();

		public IFeatureBasketVerifyMany VerifyMany => Locator.Current.GetService<IFeatureBasketVerifyMany>();

		public IFeatureBasketConfirmOrder Confirm => Locator.Current.GetService<IFeatureBasketConfirmOrder>();

		public IFeatureBasketConfirmMultipleOrders ConfirmMultiple => Locator.Current.GetService<IFeatureBasketConfirmMultipleOrders>();

		public IFeatureBasketPayFreeOrder PayFree => Locator.Current.GetService<IFeatureBasketPayFreeOrder>();

		public IFeatureBasketPayPointsOrder PayPoints => Locator.Current.GetService<IFeatureBasketPayPointsOrder>();

		public IFeatureBasketPayCostCode PayCostCode => Locator.Current.GetService<IFeatureBasketPayCostCode>();

		public IFeatureBasketPayBalanceOrder PayBalance => Locator.Current.GetService<IFeatureBasketPayBalanceOrder>();

		public IFeatureBasketSetPoints SetPoints => Locator.Current.GetService<IFeatureBasketSetPoints>();

		public IFeatureBasketClear Clear => Locator.Current.GetService<IFeatureBasketClear>();

		public IFeatureBasketPostPromotionTransaction PostPromotionTransaction => Locator.Current.GetService<IFeatureBasketPostPromotionTransaction>();

		public IFeatureBasketIsTimeSlotAvailable IsSlotAvailable => Locator.Current.GetService<IFeatureBasketIsTimeSlotAvailable>();

		public IFeatureBasketFirsSlotAvailable GetFirstSlotAvailable => Locator.Current.GetService<IFeatureBasketFirsSlotAvailable>();

		public IFeatureBasketMultiplePayFreeOrder PayMultipleFree => Locator.Current.GetService<IFeatureBasketMultiplePayFreeOrder>();

		public IFeatureBasketMultiplePayPointsOrder PayMultiplePoints => Locator.Current.GetService<IFeatureBasketMultiplePayPointsOrder>();

		public IFeatureBasketMultiplePayBalanceOrder PayMultipleBalance => Locator.Current.GetService<IFeatureBasketMultiplePayBalanceOrder>();

		public IFeatureBasketGetFavourites GetFavourites => Locator.Current.GetService<IFeatureBasketGetFavourites>();

		public IFeatureBasketAddFavourite AddFavourite => Locator.Current.GetService<IFeatureBasketAddFavourite>();

		public IFeatureBasketRemoveFavourite RemoveFavourite => Locator.Current.GetService<IFeatureBasketRemoveFavourite>();

		public IFeatureBasketUpdateFavourite UpdateFavourite => Locator.Current.GetService<IFeatureBasketUpdateFavourite>();
		#endregion
	}
}
