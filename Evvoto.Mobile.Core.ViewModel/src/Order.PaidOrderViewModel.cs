/*
 * Shows the confirmation for a single paid order. Load reads the basket's paid order, formats its
 * discounted total into Amount, keeps its id and then clears the basket. Close, which is also
 * exposed as MyOrder, fetches the user's orders, selects the one with the kept id and then
 * navigates to it. Load has to run before Close, because the id is only set there and the basket
 * no longer holds the order afterwards. NavigatingToMyOrder follows Close's execution.
 */
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Evvoto.Mobile.Core.Interfaces;
using Evvoto.Mobile.Core.Models.Api;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Splat;

namespace Evvoto.Mobile.Core.ViewModel
{
    public class PaidOrderViewModel : BaseUserViewModel
    {
        private readonly IBasketService _basketService;
        private readonly ICurrencyService _currencyService;
        private readonly IOrderService _orderService;
        private readonly bool _storeSelectedLocation;

        /// <summary>
        /// LoadExecute writes this and CloseExecute reads it. Before Load runs it is 0, and Close
        /// then searches for an order with id 0.
        /// </summary>
        private int _orderId;

        [Reactive]
        public string Amount { get; set; }

        public ReactiveCommand<Unit, Unit> Load { get; }

        public ReactiveCommand<Unit, Unit> Close { get; }

        public ReactiveCommand<Unit, Unit> MyOrder { get; }

        [ObservableAsProperty]
        public bool NavigatingToMyOrder { get; }

        /// <summary>
        /// Any service argument left null is resolved from the Splat locator, so callers can supply
        /// their own instances.
        /// </summary>
        public PaidOrderViewModel(IBasketService basketService = null, ICurrencyService currencyService = null, IOrderService orderService = null)
        {
            _basketService = basketService ?? Locator.Current.GetService<IBasketService>();
            _currencyService = currencyService ?? Locator.Current.GetService<ICurrencyService>();
            _orderService = orderService ?? Locator.Current.GetService<IOrderService>();

            // Closing the confirmation and asking for the order both show the order just paid.
            Load = ReactiveCommand.Create(LoadExecute);
            Close = ReactiveCommand.CreateFromTask(CloseExecute);
            // This is the same command instance as Close, so both names share one IsExecuting
            // stream and one exception handler registration.
            MyOrder = Close;
            // This stays true from the start of the order lookup until navigation finishes, which
            // lets the view show progress for either command name.
            Close.IsExecuting.ToPropertyEx(this, x => x.NavigatingToMyOrder);

            CommandExceptionHandler(Load, Close);
        }


        private void LoadExecute()
        {
            // Total is shown after discounts, e.g. priceTotal 12.50 minus totalDiscounts 2.50
            // formats 10.00.
            Amount = _currencyService.Format(_basketService.PaidOrder.priceTotal - _basketService.PaidOrder.totalDiscounts);
            // Read before Clear, since clearing the basket drops PaidOrder.
            _orderId = _basketService.PaidOrder.orderId;

            _basketService.Clear();
        }

        private async Task CloseExecute(System.Threading.CancellationToken c)
        {
            // May find no match, leaving apiOrder null when passed to Select.
            var apiOrder = (await _orderService.YourOrders()).FirstOrDefault(x => x.orderId == _orderId);

            _orderService.Select(apiOrder);

            // Navigation runs after Select, so the selection is already made when the next screen
            // opens.
            await Navigator.FromPaidToMyOrder();
        }
    }
}
