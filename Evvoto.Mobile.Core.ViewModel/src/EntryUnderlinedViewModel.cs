/*
 * Holds the bindable state of an underlined text entry: text, state, validation, title,
 * placeholder, instructions and date format. Each time State takes the value Active, including the
 * initial value that WhenAnyValue emits, Validation is reset to Indifferent, so an earlier
 * validation result is cleared when the entry is activated.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Evvoto.Mobile.Core.Interfaces;

namespace Evvoto.Mobile.Core.ViewModel
{
    public class EntryUnderlinedViewModel : ReactiveObject
    {
        [Reactive]
        public string Text { get; set; }

        [Reactive]
        public EntryState State { get; set; }

        [Reactive]
        public EntryValidation Validation { get; set; }

        [Reactive]
        public string Instructions { get; set; }

        [Reactive]
        public string Title { get; set; }

        [Reactive]
        public string Placeholder { get; set; }

        [Reactive]
        public string DateFormat { get; set; }

        public EntryUnderlinedViewModel()
        {
            // Default day-month-year pattern, set before anything else; callers may overwrite it
            // after construction.
            DateFormat = "dd-MM-yyyy";

            this.WhenAnyValue(x => x.State)
                .Where(x => x == EntryState.Active)
                .Do(x =>
                {
                    Validation = EntryValidation.Indifferent;
                })
                .Subscribe();
        }
    }
}
