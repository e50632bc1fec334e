/*
 * Drives a panel that shows either a store's weekly opening times or a no-products message.
 * Callers switch between the two states with ShowOpeningTimes, ShowNoProducts and Hide, and each
 * of these leaves at most one of the two flags true. The constructor subscribes to both flags on
 * the main-thread scheduler. When ShowingNoProducts becomes true, the message text is set. When
 * ShowingOpeningTimes becomes true, the current site is fetched and turned into a list of
 * translated day names and formatted hours, sorted by day.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Evvoto.Mobile.Core.Interfaces;
using Evvoto.Mobile.Core.Models.Api;
using I18NPortable;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Splat;

namespace Evvoto.Mobile.Core.ViewModel
{
    public class OpeningTimesViewModel : BaseUserViewModel
    {
        /// <summary>
        /// Injected through the constructor, or resolved from the Splat locator when none is
        /// passed.
        /// </summary>
        private readonly ISiteService SiteService;

        [Reactive] public bool ShowingOpeningTimes { get; set; }
        [Reactive] public bool ShowingNoProducts { get; set; }
        [Reactive] public ObservableCollection<OpeningTimeDay> OpeningTimes { get; set; }
        [Reactive] public string SiteInformation { get; set; }

        public OpeningTimesViewModel(ISiteService siteService = null) : base()
        {
            SiteService = siteService ?? Locator.Current.GetService<ISiteService>();

            // Only true values pass the filter, so setting the flag to false leaves
            // SiteInformation unchanged.
            this.WhenAnyValue(x => x.ShowingNoProducts)
                .Where(x => x == true)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Do(x => SiteInformation = "OurMenu.NoProducts".Translate())
                .Subscribe();

            // The async lambda inside Do is not awaited by the pipeline, so exceptions from
            // ConfigureTimes are caught and reported inside it.
            this.WhenAnyValue(x => x.ShowingOpeningTimes)
                .Where(x => x == true)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Do(async x =>
                {
                    try
                    {
                        await ConfigureTimes();
                    }
                    catch (Exception ex)
                    {
                        AppCenter.GenerateReport(ex);
                    }
                })
                .Subscribe();
        }

        /// <summary>
        /// Clears the other flag first so both are never true at the same moment; a Hide followed
        /// by this call reloads the times because the flag goes from false to true.
        /// </summary>
        public void ShowOpeningTimes()
        {
            ShowingNoProducts = false;
            ShowingOpeningTimes = true;
        }

        public void ShowNoProducts()
        {
            ShowingNoProducts = true;
            ShowingOpeningTimes = false;
        }

        public void Hide()
        {
            ShowingNoProducts = false;
            ShowingOpeningTimes = false;
        }

        /// <summary>
        /// Rebuilds OpeningTimes and SiteInformation from the current site; a null site returns
        /// early and leaves both as they were.
        /// </summary>
        private async Task ConfigureTimes()
        {
            var site = await SiteService.GetCurrent();

            if (site == null)
                return;

            // Replaced before the empty check, so a site with no times ends with an empty list
            // instead of the previous rows.
            OpeningTimes = new ObservableCollection<OpeningTimeDay>();

            if (site?.siteTimes == null || !site.siteTimes.Any())
            {
                SiteInformation = "OurMenu.StoreClosed".Translate(site.description);
                return;
            }

            // Sorted by the numeric day: 2 to 7 map to Tuesday through Sunday in GetNameOfDay, and
            // any other value shows as Monday.
            var days = site.siteTimes.OrderBy(x => x.dayOfWeek).ToList();

            SiteInformation = "OurMenu.OpeningTimes".Translate(site.description);

            foreach (var day in days)
            {
                var times = "";

                if (!string.IsNullOrEmpty(day.startTime) && !string.IsNullOrEmpty(day.endTime))
                {
                    // DateTime.Parse throws on text it cannot read; the exception reaches the
                    // catch in the constructor's subscription, and any rows already added stay in
                    // the list.
                    var start = DateTime.Parse(day.startTime);
                    var end = DateTime.Parse(day.endTime);
                    // For example, startTime "09:00" and endTime "17:30" give "09:00", then the
                    // translated "To" text, then "17:30".
                    times = $"{start:HH:mm} {"DayOfWeek.To".Translate()} {end:HH:mm}";
                }
                else
                {
                    // closed
                    times = "Closed";
                }

                OpeningTimes.Add(new OpeningTimeDay
                {
                    DayOfWeek = GetNameOfDay(day.dayOfWeek),
                    OpeningTime = times
                });
            }
        }

        /// <summary>
        /// Any value outside 2 to 7, including 0 and 1, keeps the Monday default.
        /// </summary>
        private string GetNameOfDay(int day)
        {
            var dayName = "DayOfWeek.Monday".Translate();

            switch (day)
            {
                case 2:
                    dayName = "DayOfWeek.Tuesday".Translate();
                    break;
                case 3:
                    dayName = "DayOfWeek.Wednesday".Translate();
                    break;
                case 4:
                    dayName = "DayOfWeek.Thursday".Translate();
                    break;
                case 5:
                    dayName = "DayOfWeek.Friday".Translate();
                    break;
                case 6:
                    dayName = "DayOfWeek.Saturday".Translate();
                    break;
                case 7:
                    dayName = "DayOfWeek.Sunday".Translate();
                    break;
            }

            return dayName;
        }
    }


    /// <summary>
    /// One display row that holds a day name and its hours text as reactive properties.
    /// </summary>
    public class OpeningTimeDay : ReactiveObject
    {
        [Reactive] public string DayOfWeek { get; set; }
        [Reactive] public string OpeningTime { get; set; }
    }
}
