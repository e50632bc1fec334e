/*
 * Empty view model; its constructor passes null for both base arguments.
 */
using Evvoto.Mobile.Core.ViewModel;

namespace RENBEMEX.ViewModels
{
    public class HomeViewModel : BaseUserViewModel
    {
        public HomeViewModel() : base(null, null)
        {
        }
    }
}
