/*
 * A list of product view models labelled with a group name that only the constructor sets; the
 * given products are copied in.
 */
using System.Collections.Generic;

namespace Evvoto.Mobile.Core.ViewModel
{
    public class MenuProductGroupViewModel : List<MenuProductViewModel>
    {
        public string GroupName { get; private set; }

        public MenuProductGroupViewModel(string groupName, List<MenuProductViewModel> products) : base(products)
        {
            GroupName = groupName;
        }
    }
}
