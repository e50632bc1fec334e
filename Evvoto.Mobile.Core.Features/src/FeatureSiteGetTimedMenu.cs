using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Evvoto.Chupacabra;
using Evvoto.Mobile.Core.Interfaces;
using Evvoto.Mobile.Core.Interfaces.Features;
using Evvoto.Mobile.Core.Models.Api;
using Newtonsoft.Json;
using Splat;

namespace Evvoto.Mobile.Core.Features
{
	/// <summary>
	/// Like the order-date menu, but categories that are closed or not ready stay in the list with
	/// available = false, and calories are added to each product.
	/// </summary>
	public class FeatureSiteGetTimedMenu : CancellableFeature, IFeatureSiteGetMenu
	{
		private readonly ICacheService _cacheService;
		private readonly IChupacabraService _chupacabraService;
		private readonly IUserService _userService;
				
		public FeatureSiteGetTimedMenu(
			ICacheService cacheService = null,
			IChupacabraService chupacabraService = null,
			IUserService userService = null)
		{
			_cacheService = cacheService ?? Locator.Current.GetService<ICacheService>();
			_chupacabraService = chupacabraService ?? Locator.Current.GetService<IChupacabraService>();
			_userService = userService ?? Locator.Current.GetService<IUserService>();
		}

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
			// A category is open only when the server returns a group whose groupId equals its
			// menuCategoryId for this time.
			var validGroupIds = availableGroups.Select(x => x.groupId).ToList();

			//We go through the menu to remove non available products
			var allGroups = new List<int>();

			// allGroups is cleared for each menu, so each menu walks only its own ids.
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
							// Products with no Product are kept here, but CanAdd requires at least
							// one product that has a Product.
							cat.menuProducts = cat.menuProducts.Where(product =>
							{
								if (product.Product != null)
								{
									return time >= DateTime.Now.AddMinutes(product.Product.prepTime);
								}
								return true;
							}).ToList();
							cat.available = true;
							copy.Add(cat);
						}
						else //If failed add the category not available
						{
							var disabled = m.menuCategories.FirstOrDefault(x => x.menuCategoryId.Equals(id));

							if (disabled == null)
							{
								return;
							}

							// cat and disabled refer to the same category, so this marks the copy
							// that is added.
							cat.available = false;
							copy.Add(disabled);
						}
					}
					//Else disable it in the list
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

				m.menuCategories = copy;
			});

			//Heavy
			foreach (var m in menu.ToArray())
			{
				// Loops over a copy because categories may be removed during the loop.
				foreach (var cat in m.menuCategories.ToArray())
				{
					//Use it to filter out if time is not set for this day
					var t = await _chupacabraService.GetMenuCategoryTimes(cat.menuCategoryId, CancellationToken.Token);
					List<ApiMenuCategoryTime> times = JsonConvert.DeserializeObject<List<ApiMenuCategoryTime>>(t);

					// This makes one nutrition request per product, in sequence, so a large menu
					// is slow to load.
					if (cat.menuProducts != null)
					foreach (var product in cat.menuProducts)
					{
						//Fetch Calories for each product
						var n = await _chupacabraService.GetProductNutritionInformation(product.productId, CancellationToken.Token);
						//Deserialize
						List<ApiNutrition> nutritions = JsonConvert.DeserializeObject<List<ApiNutrition>>(n);

						if (nutritions == null || !nutritions.Any())
						{
							product.calories = 0;
						}
						else
						{
							//Find "So far only supporting showing Calories in Menu
							var calories = nutritions.FirstOrDefault(x => x.Description.Equals("Calories"));
							// Description.Equals throws if a nutrition entry has a null
							// Description.
							product.calories = calories != null ? calories.ValuePerPortion.GetValueOrDefault() : 0;
						}						
					}

					//If not available for this days, remove from rendering
					if (times == null || times.Count == 0)
					{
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
