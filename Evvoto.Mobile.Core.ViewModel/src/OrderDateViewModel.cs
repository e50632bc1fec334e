/*
 * Holds an order date and its display text as reactive properties for binding.
 */
using System;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace Evvoto.Mobile.Core.ViewModel
{
    public class OrderDateViewModel : ReactiveObject
    {
        [Reactive] public DateTime OrderDate { get; set; }
        [Reactive] public string DisplayDate { get; set; }
    }
}
