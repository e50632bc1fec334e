using System.Collections.Generic;

namespace Evvoto.Mobile.Core.Models.Api
{
    /// <summary>
    /// Category within a menu; menuCategoryTimes holds its per-day ordering windows.
    /// </summary>
    public class ApiMenuCategory
    {
		public int menuCategoryId { get; set; }
		public string description { get; set; }
		public string notes { get; set; }
		public List<ApiMenuProduct> menuProducts { get; set; }
		public List<ApiMenuCategoryTime> menuCategoryTimes { get; set; }
		public bool available { get; set; }

	}

	/// <summary>
	/// Menu category with its image, as listed per menu.
	/// </summary>
	public class ApiMenuCategoryDetailed : ApiMenuCategory
	{
		public string imageUrl { get; set; }
	}
}
