/*
 * Holds a checkbox's checked state, label text and integer id as reactive properties that raise
 * change notifications for binding.
 */
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace Evvoto.Mobile.Core.ViewModel
{
    public class CheckboxWithTextViewModel : ReactiveObject
    {
        [Reactive]
        public bool IsChecked { get; set; }

        [Reactive]
        public string Text { get; set; }

        [Reactive]
        public int Id { get; set; }
    }
}
