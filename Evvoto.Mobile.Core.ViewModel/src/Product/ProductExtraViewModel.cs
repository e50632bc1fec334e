/*
 * Represents one extra that can be chosen for a product. Identity, title, group and price are
 * fixed plain properties, while selection, type and quantity are reactive so that bound views
 * follow their changes.
 */
using System;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace Evvoto.Mobile.Core.ViewModel.Product
{
    public class ProductExtraViewModel : ReactiveObject
    {
        public int Id { get; set; }

        public string Title { get; set; }

        public int GroupId { get; set; }

        public decimal Price { get; set; }

        [Reactive]
        public bool IsSelected { get; set; }

        [Reactive]
        public ProductDetailType Type { get; set; }

        [Reactive]
        public int Quantity { get; set; }

        /// <summary>
        /// Type is not set here and keeps the enum's default value, and IsSelected starts false.
        /// </summary>
        public ProductExtraViewModel(string title, int id, int groupId, decimal price, int quantity)
        {
            this.Title = title;
            this.Id = id;
            this.GroupId = groupId;
            this.Price = price;
            this.Quantity = quantity;
        }
    }
}
