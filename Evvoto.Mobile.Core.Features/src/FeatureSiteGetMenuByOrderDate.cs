using Evvoto.Chupacabra;
using Evvoto.Mobile.Core.Interfaces;
using Evvoto.Mobile.Core.Interfaces.Features;
using Evvoto.Mobile.Core.Models.Api;
using Newtonsoft.Json;
using Splat;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Evvoto.Mobile.Core.Features
{
	/// <summary>
	/// Builds the site menu for a chosen order time, keeping only categories open then whose
	/// products can be prepared by that time.
	/// </summary>
	public class FeatureSiteGetMenuByOrderDate : CancellableFeature, IFeatureSiteGetMenu
	{
		private readonly ICacheService _cacheService;
		private readonly IChupacabraService _chupacabraService;
		private readonly IUserService _userService;

		//This feature is used in the ordering flow, when selecting time for order
		//If asap = false and orderdate is set, we shall call this feature to get the menu
		//The menu only have to be available at specified OrderDate and also have a prep time that complies
		//we can't make an order for 30 minutes from now for a product with preptime of 85 minutes
		//we'll just remove all non available products and groups (cats)
		public FeatureSiteGetMenuByOrderDate(
			ICacheService cacheService = null,
			IChupacabraService chupacabraService = null,
			IUserService userService = null)
		{
			_cacheService = cacheService ?? Locator.Current.GetService<ICacheService>();
			_chupacabraService = chupacabraService ?? Locator.Current.GetService<IChupacabraService>();
			_userService = userService ?? Locator.Current.GetService<IUserService>();
		}

		/// <summary>
		/// A default time of DateTime.MinValue is earlier than now plus any prep time, so no
		/// product would pass the prep check.
		/// </summary>
		public async Task<List<ApiMenu>> Execute(DateTime time = default(DateTime))
		{
			//First we fetch the original menu
			var menu = await _cacheService.GetOrFetchLatest<List<ApiMenu>>(
				CacheKeys.SiteMenu(_userService.SiteId),
				() => _chupacabraService.GetMenu(_userService.SiteId, CancellationToken.Token)
			);

			//Then we fetch the groups (related) with this time for comparison
			var availableGroups = JsonConvert.DeserializeObject<List<ApiProductGroup>>(
				await _chupacabraService.GetMenu(_userService.SiteId, time.ToString("HH:mm"), CancellationToken.Token)
				);
			// Category ids are compared against these group ids, so a category counts as open only
			// when the server lists a group with the same id.
			var validGroupIds = availableGroups.Select(x => x.groupId).ToList();

			//We go through the menu to remove non available products
			var allGroups = new List<int>();

			// allGroups is declared outside this loop and cleared for each menu, so each menu walks
			// only its own ids; ids not found in this menu are skipped.
			menu.ForEach(m =>
			{
				allGroups.Clear();
				m.menuCategories.ForEach(cat =>
				{
					allGroups.Add(cat.menuCategoryId);
				});
				List<ApiMenuCategory> copy = new List<ApiMenuCategory>();

				allGroups.ForEach(id =>
				{
					//Only if not removed (based on possible times)
					if (validGroupIds.Contains(id))
					{
						var cat = m.menuCategories.FirstOrDefault(x => x.menuCategoryId.Equals(id));

						if (CanAdd(cat, time))
						{
							// Products with no Product pass this filter, although CanAdd needs at
							// least one product with a Product before the category is kept at all.
							cat.menuProducts = cat.menuProducts.Where(product =>
							{
								if (product.Product != null)
								{
									// Example: ordering 30 minutes from now drops a product whose
									// prepTime is 85 minutes.
									return time >= DateTime.Now.AddMinutes(product.Product.prepTime);
								}
								return true;
							}).ToList();
							cat.available = true;
							copy.Add(cat);
						}
						else
						{
							// This finds the same category as cat, so disabled and cat are one
							// object here.
							var disabled = m.menuCategories.FirstOrDefault(x => x.menuCategoryId.Equals(id));

							if (disabled == null)
							{
								return;
							}

							cat.available = false;
							copy.Add(disabled);
						}
					}
					else
					{
						var cat = m.menuCategories.FirstOrDefault(x => x.menuCategoryId.Equals(id));

						if (cat == null)
						{
							return;
						}

						cat.available = false;
						copy.Add(cat);
					}
				});

				// Categories are replaced with the rebuilt list, so their order follows allGroups,
				// which keeps this menu's server order.
				m.menuCategories = copy;
			});

			//Heavy
			foreach (var m in menu.ToArray())
			{
				// Loops over a copy because categories are removed from the live list inside the
				// loop.
				foreach (var cat in m.menuCategories.ToArray())
				{
					//Use it to filter out if time is not set for this day
					var t = await _chupacabraService.GetMenuCategoryTimes(cat.menuCategoryId, CancellationToken.Token);
					List<ApiMenuCategoryTime> times = JsonConvert.DeserializeObject<List<ApiMenuCategoryTime>>(t);
					// DayOfWeek runs from Sunday = 0, so parsed gives Sunday = 1 through Saturday
					// = 7, and it is matched against dayOfWeek from the server.
					var wd = (int)DateTime.Today.DayOfWeek;
					var parsed = wd + 1;

					//If not available for this days, remove from rendering
					if (times == null || times.Count == 0 || !times.Any(x => x.dayOfWeek == parsed))
					{
						// A category with no times entry for today is removed completely, not just
						// marked as unavailable.
						m.menuCategories.Remove(cat);
					}
					else
					{
						cat.menuCategoryTimes = times;
					}
				}
			}

			//Return menu with availabilities
			return menu;
		}

		/// <summary>
		/// True only when at least one product has a Product that can be prepared by the given
		/// time; products without a Product never count.
		/// </summary>
		private bool CanAdd(ApiMenuCategory category, DateTime time)
		{
			return category != null
				&& category.menuProducts != null
				&& category.menuProducts.Any()
				&& category.menuProducts.Any(product =>
				{
					if (product.Product != null)
					{
						return time >= DateTime.Now.AddMinutes(product.Product.prepTime);
					}
					return false;
				});
		}
	}
}
