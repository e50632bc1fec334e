/*
 * Lists one product on a menu with its menu price, notes, calories and the full product record.
 */
using Evvoto.Mobile.Core.Models.Api;

namespace Evvoto.Mobile.Core.Models.Api
{
	public class ApiMenuProduct
	{
		public int productId { get; set; }
		public int menuProductId { get; set; }
		public string description { get; set; }
		public string notes { get; set; }
		public decimal price { get; set; }
		public ApiProduct Product { get; set; }

		/// <summary>
		/// favouriteProductId is nullable, unlike the other ids, so it stays null when no favourite
		/// id is given.
		/// </summary>
		public int? favouriteProductId { get; set; }
		public double calories { get; set; }
	}
}
