/*
 * Request body for adding a favourite product: a product id plus a list of option entries, each
 * holding one product option id.
 */
using System.Collections.Generic;

namespace Evvoto.Chupacabra.Models.Request
{
    public class ApiAddFavouriteProduct
    {
        public int productId { get; set; }

        public List<ApiAddFavouriteProductOption> UserFavouriteProductOptions { get; set; }
    }

    public class ApiAddFavouriteProductOption
    {
        /// <summary>
        /// Product option ID
        /// </summary>
        public int productOptionId { get; set; }
    }
}
