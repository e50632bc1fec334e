/*
 * Describes when one menu category applies: a day of the week, start and end times held as
 * strings, and limits on lead time, items and orders.
 */
using System;

namespace Evvoto.Mobile.Core.Models.Api
{
    public class ApiMenuCategoryTime
    {
		public int menuCategoryTimeId { get; set; }
		public int menuCategoryId { get; set; }
		public int dayOfWeek { get; set; }
		/// <summary>
		/// startTime and endTime are strings, so any comparison or time arithmetic needs them
		/// parsed first.
		/// </summary>
		public string startTime { get; set; }
		public string endTime { get; set; }
		public int leadTime { get; set; }
		/// <summary>
		/// maxItems and maxOrders are plain ints, so an unset limit reads as 0.
		/// </summary>
		public int maxItems { get; set; }
		public int maxOrders { get; set; }
		public int actionTypeId { get; set; }
		public int createdBy { get; set; }
		public int updatedBy { get; set; }
		public DateTime createdAt { get; set; }
		public DateTime updatedAt { get; set; }
	}
}
