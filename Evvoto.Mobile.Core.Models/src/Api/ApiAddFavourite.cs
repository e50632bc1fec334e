/*
 * Holds a product id and a list of chosen option ids, each wrapped in its own small object.
 */
using System.Collections.Generic;

namespace Evvoto.Mobile.Core.Models.Api
{
	public class ApiAddFavourite
	{
		public int productId { get; set; }
		public System.Collections.Generic.List<UserFavouriteProductOption> UserFavouriteProductOptions { get; set; }
	}

	public class UserFavouriteProductOption
	{
		public int productOptionId { get; set; }
	}
}
