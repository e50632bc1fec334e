/*
 * Copies the balance service's balance, points and update time into bindable properties,
 * formatting money through the currency service. The constructor watches the service's Balance and
 * Points as a pair, and each emission recomputes all five displayed properties together on the
 * view model's Scheduler. The subscription is disposed with Disposables.
 */
using Evvoto.Mobile.Core.Interactions;
using Evvoto.Mobile.Core.Interfaces;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Splat;
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;

namespace Evvoto.Mobile.Core.ViewModel
{
    public class UserBalanceViewModel : BaseUserViewModel
    {
        private readonly IUserBalanceService _userBalanceService;

        private readonly ICurrencyService _currencyService;

        /// <summary>
        /// A null service is taken from the Splat locator.
        /// </summary>
        public UserBalanceViewModel(IUserBalanceService userBalanceService = null, ICurrencyService currencyService = null)
        {
            _userBalanceService = userBalanceService ?? Locator.Current.GetService<IUserBalanceService>();
            _currencyService = currencyService ?? Locator.Current.GetService<ICurrencyService>();

            //Load
            this.WhenAnyValue(x => x._userBalanceService.Balance, x => x._userBalanceService.Points)
                .ObserveOn(Scheduler)
                .Do(x =>
                {
                    // A negative balance is shown as zero; for example, -5 displays as 0.
                    Balance = x.Item1 >= 0 ? x.Item1 : 0;
                    // The text uses the same clamped value as Balance, so the number and its
                    // formatted text agree.
                    CurrencyBalance = _currencyService.Format(x.Item1 >= 0 ? x.Item1 : 0);

                    Points = x.Item2 >= 0 ? x.Item2 : 0;
                    // Points convert to money at 100 points per currency unit; for example, 500
                    // points format as 5.
                    PointsConverted = _currencyService.Format(x.Item2 / 100);

                    // UpdatedOn is not watched itself, so it refreshes only when Balance or Points
                    // emits.
                    UpdatedOn = _userBalanceService.DateUpdated;
                })
                .Subscribe().DisposeWith(Disposables);
        }

        //Attributes

        [Reactive] public double Balance { get; set; }
        [Reactive] public string CurrencyBalance { get; set; }

        [Reactive] public double Points { get; set; }
        [Reactive] public string PointsConverted { get; set; }

        [Reactive] public DateTime UpdatedOn { get; set; }
    }
}
