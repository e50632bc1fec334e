/*
 * Shows when a menu category can be ordered and collected. Setting a non-null SelectedCategory
 * makes the constructor's subscription run ConfigureCategoryTimes on the main thread. That method
 * rebuilds two lists of day and time rows from the category's times, split by action type, and
 * sets a show flag for each list. It then fills the translated headings. FormatDate and FormatTime
 * turn each raw time entry into the text of one row.
 */
using System;
using System.Linq;
using Evvoto.Mobile.Core.Interfaces;
using I18NPortable;
using ReactiveUI.Fody.Helpers;
using System.Collections.ObjectModel;
using System.Reactive.Linq;
using ReactiveUI;
using System.Reactive;
using DynamicData;
using Evvoto.Mobile.Core.Models.Api;

namespace Evvoto.Mobile.Core.ViewModel
{
    public class MenuCategoryTimesViewModel : BaseViewModel
    {
        [Reactive] public ApiMenuCategory SelectedCategory { get; set; }
        [Reactive] public ObservableCollection<MenuCategoryTime> AvailibilityOrderTimes { get; set; }
        [Reactive] public ObservableCollection<MenuCategoryTime> AvailibilityCollectionTimes { get; set; }
        [Reactive] public string CategoryInformation { get; set; }
        [Reactive] public string OrderDisplay { get; set; }
        [Reactive] public string CollectionDisplay { get; set; }
        [Reactive] public bool OrderDisplayShow { get; set; } = false;
        [Reactive] public bool CollectionDisplayShow { get; set; } = false;
    
        public MenuCategoryTimesViewModel()
            : base()
        {
            // WhenAnyValue also emits the current value on subscription; the initial null is
            // dropped by the filter, so nothing is built until a category is assigned.
            this.WhenAnyValue(x => x.SelectedCategory)
                .Where(x => x != null)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Do(x => {
                    ConfigureCategoryTimes();
                }).Subscribe();
        }

        private void ConfigureCategoryTimes()
        {
            // New collections replace the old ones, so rows from a previously selected category
            // never remain.
            AvailibilityOrderTimes = new ObservableCollection<MenuCategoryTime>();
            AvailibilityCollectionTimes = new ObservableCollection<MenuCategoryTime>();
            // Both flags are reset so that a section with no rows for the new category stays
            // hidden.
            OrderDisplayShow = false;
            CollectionDisplayShow = false;
                    
            // A null times list leaves both lists empty and both sections hidden, but the headings
            // are still set below.
            if (this.SelectedCategory.menuCategoryTimes != null)
            {
                // Example: entries (type 2, day 3), (type 1, day 5) and (type 1, day 1) give order
                // rows Sunday then Thursday, and one collection row Tuesday.
                foreach (var time in this.SelectedCategory.menuCategoryTimes.OrderBy(x => x.actionTypeId).ThenBy(x => x.dayOfWeek))
                {
                    // Only action type 1 goes to the order list; every other value, including 0,
                    // goes to the collection list.
                    if (time.actionTypeId.Equals(1))
                    {
                        OrderDisplayShow = true;
                        AvailibilityOrderTimes.Add(new MenuCategoryTime { DayOfWeek = FormatDate(time), AvailabilityTime = FormatTime(time) });

                    }
                    else
                    {
                        CollectionDisplayShow = true;
                        AvailibilityCollectionTimes.Add(new MenuCategoryTime { DayOfWeek = FormatDate(time), AvailabilityTime = FormatTime(time) });
                    }
                }
            }

            OrderDisplay = "OurMenu.OrderType".Translate();
            CollectionDisplay = "OurMenu.CollectionType".Translate();
            // The category description is passed as the argument of the translated availability
            // text.
            CategoryInformation = "OurMenu.MenuCategoryAvailability".Translate(SelectedCategory.description);
        }

        private string FormatTime(ApiMenuCategoryTime time)
        {
            // Plain concatenation with no time formatting; a null start or end shows as empty text
            // around the dash.
            return time.startTime + " - " + time.endTime;
        }

        private string FormatDate(ApiMenuCategoryTime time)
        {
            // Monday is the starting value, so day 2 and any value outside 1 to 7 also show as
            // Monday; 1 is Sunday and 7 is Saturday.
            var formattedDay = "DayOfWeek.Monday".Translate();
            switch (time.dayOfWeek)
            {
                case 3:
                    formattedDay = "DayOfWeek.Tuesday".Translate();
                    break;
                case 4:
                    formattedDay = "DayOfWeek.Wednesday".Translate();
                    break;
                case 5:
                    formattedDay = "DayOfWeek.Thursday".Translate();
                    break;
                case 6:
                    formattedDay = "DayOfWeek.Friday".Translate();
                    break;
                case 7:
                    formattedDay = "DayOfWeek.Saturday".Translate();
                    break;
                case 1:
                    formattedDay = "DayOfWeek.Sunday".Translate();
                    break;
            }
            return formattedDay;
        }
    }
}
