/*
 * One row of category availability: a day name and a time range, both raising change
 * notifications.
 */
using System;
using System.Reactive.Linq;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace Evvoto.Mobile.Core.ViewModel
{
    public class MenuCategoryTime : ReactiveObject
    {
        [Reactive] public string DayOfWeek {  get; set; }
        [Reactive] public string AvailabilityTime { get; set; }
    }
}
