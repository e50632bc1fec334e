using System;
using System.Collections.Generic;

namespace Evvoto.Mobile.Core.Models
{
    /// <summary>
    /// Basket line item. Extras starts as an empty list, never null.
    /// </summary>
    public class BasketProduct
    {
        public string Id { get; set; }
        public int GroupId { get; set; }
        public int ProductId { get; set; }
        public int MenuProductId { get; set; }
        public int MenuCategoryId { get; set; }
        public string MenuCategoryDescription { get; set; }
        /// <summary>
        /// Decimal price. Extras are kept apart from the product price.
        /// </summary>
        public decimal ProductPrice { get; set; }
        public string ProductName { get; set; }
        public DateTime OrderDate { get; set; }
        public List<BasketProductExtra> Extras { get; set; }

        public BasketProduct()
        {
            Extras = new List<BasketProductExtra>();
        }
    }

    /// <summary>
    /// Option chosen with a basket product. TotalPrice (Quantity times Price) is set only for
    /// options of a multiple-quantity group, which also have IsMultiple set.
    /// </summary>
    public class BasketProductExtra
    {
        public int Id { get; set; }
        public int ProductGroupId { get; set; }
        public string Name { get; set; }
        public decimal Price { get; set; }
        public int Quantity { get; set; }
        public decimal TotalPrice { get; set; }
        public bool IsMultiple { get; set; }
    }
}
