/*
 * Finds the earliest order slot in which the whole basket can be fulfilled. It checks the site's
 * future slots one at a time with the IsTimeSlotAvailable feature and throws
 * WithoutSlotsExceptions if there are no future slots or none of them fits.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Evvoto.Mobile.Core.Interfaces;
using Evvoto.Mobile.Core.Models;
using DynamicData;
using Splat;

namespace Evvoto.Mobile.Core.Features
{
	public class FeatureBasketFirsSlotAvailable : IFeatureBasketFirsSlotAvailable
	{
		readonly ISiteService _siteService;
		public FeatureBasketFirsSlotAvailable(ISiteService siteService = null)
		{
			_siteService = siteService ?? Locator.Current.GetService<ISiteService>();
		}
		public async Task<DateTime> Execute(SourceCache<BasketProduct, string> products)
		{
			// Slots at or before the current local time are dropped; the rest are checked in the
			// order OrderSlots gives, without sorting.
			var slots = _siteService.OrderSlots.Where(x => x > DateTime.Now).ToList();
			if (slots.Count == 0)
			{
				throw new WithoutSlotsExceptions();
			}

			var index = 0;
			var currentTime = slots[index];
			var isAvailable = false;
			// Slots are checked one after another, so each failed check adds one more awaited
			// call. For example, with slots 10:00, 10:30 and 11:00, where the first two fail, the
			// result is 11:00; if all three fail, the method throws.
			while (!isAvailable)
			{
				// The availability feature is looked up from the locator again on every pass.
				isAvailable = await Locator.Current.GetService<IFeatureBasketIsTimeSlotAvailable>().Execute(products, currentTime);
				if (!isAvailable)
				{
					index++;
					if (index == slots.Count)
					{
						throw new WithoutSlotsExceptions();
					}

					currentTime = slots[index];
				}
			}

			return currentTime;
		}
	}
}
