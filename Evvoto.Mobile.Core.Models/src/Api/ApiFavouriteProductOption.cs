/*
 * Links one chosen product option to a favourite product record by their ids.
 */
namespace Evvoto.Mobile.Core.Models.Api
{
  public class ApiFavouriteProductOption
 	{
		public int userFavouriteProductOptionId { get; set; }
		public int userFavouriteProductId { get; set; }
		public int productOptionId { get; set; }
	}
}
