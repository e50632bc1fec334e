/*
 * Builds a new basket entry from a product and its grouped extra choices. Each group is turned
 * into basket extras by one of two rules chosen by its type, and the results are merged into one
 * list. That list is attached to a BasketProduct that carries the price, the menu identifiers, a
 * fresh id and an order date.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Evvoto.Mobile.Core.Models;
using Evvoto.Mobile.Core.ViewModel.Product;

namespace Evvoto.Mobile.Core.ViewModel
{
    public static class BasketProductExtensions
    {
        public static BasketProduct ToBasket(this List<ProductExtraGrouped> groups,
            decimal price, int productId, string productName, int groupId, int menuProductId,
            int menuCategoryId, string menuCategoryDescription, DateTime orderDate = default)
        {
            var extras = new List<BasketProductExtra>();

            foreach (var group in groups)
            {
                // Multiple-choice groups keep every extra, selected or not, with its quantity and
                // a line total. For example, quantity 3 at price 1.50 gives a TotalPrice of 4.50,
                // and quantity 0 still adds the extra with a total of 0.
                if (group.Type == ProductDetailType.MultipleAvailable)
                {
                    var multipleGroups = group.Select(extra => new BasketProductExtra
                    {
                        Id = extra.Id,
                        Price = extra.Price,
                        ProductGroupId = extra.GroupId,
                        Name = extra.Title,
                        Quantity = extra.Quantity,
                        TotalPrice = extra.Quantity * extra.Price,
                        IsMultiple = true
                    }).ToList();

                    extras.AddRange(multipleGroups);
                }
                else
                {
                    // Other groups keep only the extras marked as selected. TotalPrice and
                    // IsMultiple are left unset for these.
                    var normalGroup = @group.Where(g => g.IsSelected)
                        .Select(extra => new BasketProductExtra
                        {
                            Id = extra.Id,
                            Price = extra.Price,
                            ProductGroupId = extra.GroupId,
                            Name = extra.Title,
                            Quantity = extra.Quantity
                        }).ToList();

                    extras.AddRange(normalGroup);
                }
            }

            return new BasketProduct
            {
                Id = Guid.NewGuid().ToString("D"),
                GroupId = groupId,
                ProductPrice = price,
                ProductId = productId,
                ProductName = productName,
                MenuProductId = menuProductId,
                MenuCategoryId = menuCategoryId,
                MenuCategoryDescription = menuCategoryDescription,
                Extras = extras,
                OrderDate = orderDate != default ? orderDate : DateTime.Now
            };
        }
    }
}
