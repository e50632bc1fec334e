/*
 * Offers a list of delivery dates built the same way as the single-date selector. It looks over
 * the current and next month, uses dates more than two days away, and keeps up to eight. Loading
 * fills DeliveryDates and preselects its first entry, and every non-null selection is forwarded to
 * the site service. From here the user can go to delivery checkout at any time, or to category
 * selection while a date is selected.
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
	public class ExtraDeliveryDateViewModel : BaseUserViewModel
	{
		private readonly ISiteService _siteService;
		private readonly bool _loading;
		private ObservableCollection<DeliveryDateViewModel> _deliveryDates;
		private DeliveryDateViewModel _selectedDate;
		private ObservableAsPropertyHelper<bool> _isLoading;
		public ReactiveCommand<Unit, Unit> Load { get; }
		public ReactiveCommand<Unit, Unit> GoToDeliveryCheckout { get; }
		public ReactiveCommand<Unit, Unit> GoToCategorySelection { get; }

		public ObservableCollection<DeliveryDateViewModel> DeliveryDates
		{
			get => _deliveryDates;
			set => this.RaiseAndSetIfChanged(ref _deliveryDates, value);
		}
		public bool Loading => _isLoading?.Value ?? false;

		public DeliveryDateViewModel SelectedDate
		{
			get => _selectedDate;
			set => this.RaiseAndSetIfChanged(ref _selectedDate, value);
		}

		public ExtraDeliveryDateViewModel(
			ISiteService siteService = null)
		{
			_siteService = siteService ?? Locator.Current.GetService<ISiteService>();

			#region Commands
			Load = ReactiveCommand.CreateFromTask(LoadExecute);

			_isLoading = Load
				.IsExecuting
				.ToProperty(this, x => x.Loading);

			this.WhenAnyValue(x => x.SelectedDate)
				.Where(x => x != null)
				.Do(x => _siteService.SetSelectedDeliveryDate(x.OrderDate))
				.Subscribe();

			GoToDeliveryCheckout = ReactiveCommand.CreateFromTask(
				async () => await Navigator.Push<CheckoutDeliveryViewModel>());

			// Enabled only while SelectedDate is not null. With no weekday ids the list stays
			// empty and this command stays disabled.
			var goToCategorySelectionEnabled = this
				.WhenAny(x => x.SelectedDate,
					x => x.Value != null);

			GoToCategorySelection = ReactiveCommand.CreateFromTask(
				async () => await Navigator.Push<DeliveryCategorySelectorViewModel>(), goToCategorySelectionEnabled);

			this.CommandExceptionHandler(
				Load,
				GoToDeliveryCheckout);
			#endregion
		}

		private async Task LoadExecute()
		{
			await _siteService.GetMenu();
			await _siteService.GetDetailedMenuCategories(_siteService.MenuId);

			var dayOfWeekIds = _siteService.Categories.Items
				.SelectMany(x => x.menuCategoryTimes)
				.Select(x => x.dayOfWeek)
				.Distinct()
				.ToList();

			var dates = ToDeliveryDisplayDates(dayOfWeekIds, 2);

			DeliveryDates = new ObservableCollection<DeliveryDateViewModel>(dates);
			SelectedDate = DeliveryDates.FirstOrDefault();
		}


		private List<DeliveryDateViewModel> ToDeliveryDisplayDates(List<int> dayOfWeek, int advanceMonths)
		{
			List<DeliveryDateViewModel> output = new List<DeliveryDateViewModel>();
			List<DateTime> tim = new List<DateTime>();

			foreach (var cday in dayOfWeek)
			{

				for (int month = 0; month < advanceMonths; month++)
				{
					var targetMonth = DateTime.Now.AddMonths(month);
					int thisYear = targetMonth.Year;
					int thisMonth = targetMonth.Month;
					int daysInMonth = DateTime.DaysInMonth(thisYear, thisMonth);

					for (int day = 1; day <= daysInMonth; day++)
					{
						var thisDate = new DateTime(thisYear, thisMonth, day);

						// Here the weekday id is matched against the DayOfWeek value directly, 0
						// for Sunday to 6 for Saturday, so an id of 1 picks Mondays.
						if ((int)(thisDate.DayOfWeek) == cday)
						{
							// Because the cutoff includes the time of day, a date two days ahead
							// is always excluded and one three days ahead is included.
							if(thisDate > DateTime.Now.AddDays(2))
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

			// Sorting merges the per-weekday runs into date order before the first eight are kept.
			// Two weekdays over two months give up to twenty candidates, and fewer than eight are
			// returned when fewer qualify.
			return output.OrderBy(x => x.OrderDate).Take(8).ToList();
		}

	}


}
