/*
 * Holds a web page's Title and Url, each raising change notifications when set, for bound views.
 */
using Evvoto.Mobile.Core.Interfaces;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace Evvoto.Mobile.Core.ViewModel
{
    public class WebViewModel : BaseUserViewModel
    {
        [Reactive]
        public string Title { get; set; }

        [Reactive]
        public string Url {get; set;}
    }
}
