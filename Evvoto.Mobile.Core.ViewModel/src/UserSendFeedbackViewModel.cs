/*
 * Declares a user-area view model with no members of its own, passing null for both base
 * constructor arguments.
 */
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using Evvoto.Mobile.Core.Interactions;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Xamarin.Forms;

namespace Evvoto.Mobile.Core.ViewModel
{
    public class UserSendFeedbackViewModel : BaseUserViewModel
    {
	    public UserSendFeedbackViewModel() : base(null, null)
	    {
	    }
    }
}
