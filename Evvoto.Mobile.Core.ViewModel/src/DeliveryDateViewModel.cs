/*
 * Pairs an order date with the text shown for it; setting either property raises a change
 * notification.
 */
using System;
using System.Reactive.Linq;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace Evvoto.Mobile.Core.ViewModel
{
    public class DeliveryDateViewModel: ReactiveObject
    {
        [Reactive] public DateTime OrderDate { get; set; }     
        [Reactive] public string DisplayDate { get; set; }    
    }
}
