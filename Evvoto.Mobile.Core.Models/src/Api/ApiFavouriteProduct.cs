/*
 * Stores one user's favourite product with its chosen options. Each option points back through
 * userFavouriteProductId, and the list stays null unless it is filled.
 */
using System.Collections.Generic;

namespace Evvoto.Mobile.Core.Models.Api
{
	public class ApiFavouriteProduct
	{
		public int userFavouriteProductId { get; set; }
		public int userId { get; set; }
		public int productId { get; set; }
		public List<ApiFavouriteProductOption> UserFavouriteProductOptions { get; set; }
	}
}
