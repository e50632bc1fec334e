/*
 * A list of product view models labelled with a category name; the given products are copied into
 * the list.
 */
using System.Collections.Generic;

namespace Evvoto.Mobile.Core.ViewModel
{
    public class MenuGroupedProductViewModel : List<MenuProductViewModel>
    {
        public string CategoryName { get; set; }

        public MenuGroupedProductViewModel(string categoryName, List<MenuProductViewModel> products) : base(products)
        {
            CategoryName = categoryName;
        }
    }
}
