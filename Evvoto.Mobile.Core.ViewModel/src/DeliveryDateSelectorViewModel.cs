/*
 * Lets the user pick a delivery date. Loading fetches the menu and its detailed categories from
 * the site service, collects the distinct weekday ids of all category times, and turns them into
 * candidate dates. The result replaces DeliveryDates, and its first entry becomes SelectedDate. A
 * subscription set up in the constructor passes each non-null selection to the site service.
 * Moving on to category selection is possible only while a date is selected.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Evvoto.Mobile.Core.Interfaces;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Splat;

namespace Evvoto.Mobile.Core.ViewModel
{
    public class DeliveryDateSelectorViewModel : BaseUserViewModel
    {
        private readonly ISiteService _siteService;
        private readonly bool _loading;
        private ObservableCollection<DeliveryDateViewModel> _deliveryDates;
        private DeliveryDateViewModel _selectedDate;
        private ObservableAsPropertyHelper<bool> _isLoading;
        public ReactiveCommand<Unit, Unit> Load { get; }
        public ReactiveCommand<Unit, Unit> GoToCategorySelection { get; }

        public ObservableCollection<DeliveryDateViewModel> DeliveryDates
        {
            get => _deliveryDates;
            set => this.RaiseAndSetIfChanged(ref _deliveryDates, value);
        }
        /// <summary>
        /// Reads false until the helper built from Load.IsExecuting has been assigned.
        /// </summary>
        public bool Loading => _isLoading?.Value ?? false;

        public DeliveryDateViewModel SelectedDate
        {
            get => _selectedDate;
            set => this.RaiseAndSetIfChanged(ref _selectedDate, value);
        }

        public DeliveryDateSelectorViewModel(
            ISiteService siteService = null)
        {
            _siteService = siteService ?? Locator.Current.GetService<ISiteService>();

            #region Commands
            Load = ReactiveCommand.CreateFromTask(LoadExecute);

            _isLoading = Load
                .IsExecuting
                .ToProperty(this, x => x.Loading);

            // Each non-null selection is forwarded at once, so the site service holds the chosen
            // date before any navigation. Setting the selection to null leaves the last forwarded
            // date in place.
            this.WhenAnyValue(x => x.SelectedDate)
                .Where(x => x != null)
                .Do(x => _siteService.SetSelectedDeliveryDate(x.OrderDate))
                .Subscribe();

            // Emits false while SelectedDate is null, which keeps GoToCategorySelection disabled.
            // This happens, for example, when no weekday ids were found and the list is empty.
            var goToCategorySelectionEnabled = this
                .WhenAny(x => x.SelectedDate,
                    x => x.Value != null);

            GoToCategorySelection = ReactiveCommand.CreateFromTask(
                async () => await Navigator.Push<DeliveryCategorySelectorViewModel>(), goToCategorySelectionEnabled);

            this.CommandExceptionHandler(
                Load,
                GoToCategorySelection);
            #endregion
        }

        private async Task LoadExecute()
        {
            await _siteService.GetMenu();
            // MenuId is read only after GetMenu has completed.
            await _siteService.GetDetailedMenuCategories(_siteService.MenuId);

            // Distinct keeps each weekday once even when several categories or times share it, so
            // no date is produced twice.
            var dayOfWeekIds = _siteService.Categories.Items
                .SelectMany(x => x.menuCategoryTimes)
                .Select(x => x.dayOfWeek)
                .Distinct()
                .ToList();

            var dates = ToDeliveryDisplayDates(dayOfWeekIds, 3);

            DeliveryDates = new ObservableCollection<DeliveryDateViewModel>(dates);
            SelectedDate = DeliveryDates.FirstOrDefault();
            
        }


        /// <summary>
        /// Weekday ids are those of the category times, 1 for Sunday to 7 for Saturday: the
        /// DayOfWeek cast to int, plus one.
        /// </summary>
        private List<DeliveryDateViewModel> ToDeliveryDisplayDates(List<int> dayOfWeek, int advanceMonths)
        {
            List<DeliveryDateViewModel> output = new List<DeliveryDateViewModel>();
            List<DateTime> tim = new List<DateTime>();

            foreach (var cday in dayOfWeek)
            {
                
                // Scans every day of the current month and the next advanceMonths minus one
                // months. AddMonths clamps to the last valid day, so day 31 plus one month lands
                // on the end of a shorter month.
                for (int month = 0; month < advanceMonths; month++)
                {
                    var targetMonth = DateTime.Now.AddMonths(month);
                    int thisYear = targetMonth.Year;
                    int thisMonth = targetMonth.Month;
                    int daysInMonth = DateTime.DaysInMonth(thisYear, thisMonth);

                    for (int day = 1; day <= daysInMonth; day++)
                    {
                        var thisDate = new DateTime(thisYear, thisMonth, day);

                        if ((int)(thisDate.DayOfWeek) + 1 == cday)
                        {
                            // The cutoff carries the current time of day, while thisDate is
                            // midnight. A date six days ahead is therefore always excluded, and
                            // one seven days ahead is included.
                            if (thisDate > DateTime.Now.AddDays(6))
                            {
                                tim.Add(thisDate);
                                output.Add(new DeliveryDateViewModel()
                                {
                                    DisplayDate = thisDate.ToString("dddd, dd MMMM"),
                                    OrderDate = thisDate
                                });
                            }
                            
                        }
                        
                    }
                }
            }

            // Only the earliest qualifying date is returned. For example, at noon on a Wednesday
            // the 10th with only Monday in the ids, the cutoff is noon on Tuesday the 16th, so
            // Monday the 15th is dropped and Monday the 22nd is returned.
            return output.OrderBy(x => x.OrderDate).Take(1).ToList();
        }
    }

}
