/*
 * Groups the extras offered for one option group of a product into a list. The list also carries
 * the group's title, detail type, quantity limits and a translated hint about how many extras may
 * be chosen. Each of the three constructors copies the given extras into the list; they differ
 * only in how much quantity data they take, and only the last one passes limits to the hint text.
 */
using System;
using System.Collections.Generic;
using I18NPortable;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace Evvoto.Mobile.Core.ViewModel.Product
{
    public class ProductExtraGrouped : List<ProductExtraViewModel>
    {
        public string Id { get; set; }

        [Reactive]
        public string Title { get; set; }

        [Reactive]
        public ProductDetailType Type { get; set; }

        [Reactive]
        public string RequiredText { get; set; }

        [Reactive]
        public int Quantity { get; set; }

        [Reactive]
        public int MaxQuantity { get; set; }

        [Reactive]
        public int MinQuantity { get; set; }

        public int OptionGroupId { get; set; }

        public int ProductId { get; set; }

        public decimal ProductPrice { get; set; }

        public ProductExtraGrouped(string title, ProductDetailType type, int optionGroupId, List<ProductExtraViewModel> extras) : base(extras)
        {
            // A fresh GUID in hyphenated form, so each instance gets its own Id even when two
            // groups share an OptionGroupId.
            Id = Guid.NewGuid().ToString("D");
            this.Title = title;
            this.Type = type;
            this.RequiredText = GetRequiredText(type);
            this.OptionGroupId = optionGroupId;
        }

        public ProductExtraGrouped(string title, ProductDetailType type, int optionGroupId, List<ProductExtraViewModel> extras, int quantity) : base(extras)
        {
            Id = Guid.NewGuid().ToString("D");
            this.Title = title;
            this.Type = type;
            this.RequiredText = GetRequiredText(type);
            this.OptionGroupId = optionGroupId;
            this.Quantity = quantity;
        }

        public ProductExtraGrouped(string title, ProductDetailType type, int optionGroupId, List<ProductExtraViewModel> extras, int quantity, int maxQuantity, int minQuantity) : base(extras)
        {
            Id = Guid.NewGuid().ToString("D");
            this.Title = title;
            this.Type = type;
            this.RequiredText = GetRequiredText(type, maxQuantity, minQuantity);
            this.OptionGroupId = optionGroupId;
            this.Quantity = quantity;
            this.MaxQuantity = maxQuantity;
            this.MinQuantity = minQuantity;
        }

        /// <summary>
        /// Picks a translation key by type. Optional gives the maximum hint with maxQuantity, for
        /// example 3. MultipleAvailable with equal limits, for example 2 and 2, gives the
        /// exact-quantity hint with 2. Required gives the plain required hint. Anything else, such
        /// as MultipleAvailable with limits 3 and 1, gives the minimum-one hint.
        /// </summary>
        string GetRequiredText(ProductDetailType type, int maxQuantity = 0, int minQuantity = 0)
        {
            if (type == ProductDetailType.Optional)
            {
                return $"ProductDetail.Maximum".Translate(maxQuantity);
            }
            else if (type == ProductDetailType.MultipleAvailable && maxQuantity == minQuantity)
            {
                return $"ProductDetail.RequiredQuantity".Translate(maxQuantity);
            }
            else if (type == ProductDetailType.Required)
            {
                return $"ProductDetail.Required".Translate();
            }
            else
            {
                return $"ProductDetail.MinimumOne".Translate();
            }
        }
    }
}
