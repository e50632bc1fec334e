/*
 * Describes one menu with its audit fields, the sites it is linked to and its categories. The
 * categories in turn nest products and time slots.
 */
using System;
using System.Collections.Generic;

namespace Evvoto.Mobile.Core.Models.Api
{
    	public class ApiMenu
	{
		public int menuId { get; set; }
		public string description { get; set; }
		/// <summary>
		/// imageUrl and message are typed object, so they accept any value and must be converted
		/// before use as text.
		/// </summary>
		public object imageUrl { get; set; }
		public object message { get; set; }
		public int createdBy { get; set; }
		public int updatedBy { get; set; }
		public DateTime createdAt { get; set; }
		public DateTime updatedAt { get; set; }
		public List<ApiSiteMenu> SiteMenus { get; set; }
		public List<ApiMenuCategory> menuCategories { get; set; }
	}

	public class ApiSiteMenu
	{
	}
}
