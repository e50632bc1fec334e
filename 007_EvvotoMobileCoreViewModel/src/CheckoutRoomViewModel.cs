using Evvoto.Mobile.Core.Interfaces;
using Splat;

namespace Evvoto.Mobile.Core.ViewModel
{
    /// <summary>
    /// Has no members of its own; all behaviour comes from BaseUserViewModel.
    /// </summary>
    public class CheckoutRoomViewModel : BaseUserViewModel
    {

    }
}
