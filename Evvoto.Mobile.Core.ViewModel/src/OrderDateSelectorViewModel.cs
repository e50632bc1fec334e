/*
 * Offers fourteen consecutive order dates, starting today, for the user to pick from. Load must
 * run before any dates exist; it then preselects the first date. Every non-null selection is
 * passed at once to the site service as the selected menu date. GoToMenu can execute only while a
 * date is selected.
 */
using Evvoto.Mobile.Core.Interfaces;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Splat;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Threading.Tasks;

namespace Evvoto.Mobile.Core.ViewModel
{
    public class OrderDateSelectorViewModel
        : BaseViewModel, IViewModel
    {
        private readonly ISiteService _siteService;

        public ReactiveCommand<Unit, Unit> Load { get; }

        [Reactive]
        public ObservableCollection<DeliveryDateViewModel> DeliveryDates { get; set; }

        public ReactiveCommand<Unit, Unit> GoToMenu { get; }

        [ObservableAsProperty]
        public bool Loading { get; }

        [Reactive]
        public DeliveryDateViewModel SelectedDate { get; set; }

        public OrderDateSelectorViewModel(ISiteService siteService = null)
            : base()
        {
            _siteService = siteService ?? Locator.Current.GetService<ISiteService>();

            Load = ReactiveCommand.CreateFromTask(LoadExecute);

            Load.IsExecuting.ToPropertyEx(this, x => x.Loading);

            // Because this fires on every non-null selection, including the one Load makes, the
            // menu date is already stored before GoToMenu navigates.
            this
                .WhenAnyValue(x => x.SelectedDate)
                .Where(x => x != null)
                .Do(x =>
                {
                    _siteService.SetSelectedMenuDate(x.OrderDate);
                })
                .Subscribe();

            // Stays false until Load has set SelectedDate, which keeps GoToMenu disabled before
            // any dates exist.
            var nextCanExecute = this.WhenAny(x => x.SelectedDate, x => x.Value != null);

            GoToMenu = ReactiveCommand.CreateFromTask(async () =>
            {
                await Navigator.Push<TabOurMenuPreferredOrderDateSelectorViewModel>(
                    modal: false);
            }, nextCanExecute);

            this.CommandExceptionHandler(Load, GoToMenu);
        }

        private async Task LoadExecute()
        {
            // 14 gives today plus the next thirteen days.
            int advanceDays = 14;
            var dates = new List<DeliveryDateViewModel>();

            for (int i = 0; i < advanceDays; i++)
            {
                // DateTime.Now keeps the current time of day, so i = 0 gives today and i = 13 a
                // date thirteen days later, both at the same clock time.
                var date = DateTime.Now.AddDays(i);

                // The format gives a two-digit day, the full month name in the current culture,
                // and a four-digit year.
                dates.Add(new DeliveryDateViewModel { DisplayDate = date.ToString("dd MMMM yyyy"), OrderDate = date });
            }
            
            DeliveryDates = new ObservableCollection<DeliveryDateViewModel>(dates);

            // Preselects today's entry, which in turn triggers the subscription that stores the
            // menu date.
            SelectedDate = DeliveryDates.FirstOrDefault();
        }
    }
}
