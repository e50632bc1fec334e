/*
 * Confirms that several orders were paid and then opens the matching order in My Orders. Load must
 * run before Close: it copies the paid order id from the basket service and clears the basket, and
 * Close uses that id to find the order. If Load has not run, _orderId is still 0.
 * NavigatingToMyOrder follows Close's executing state.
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
    public class PaidMultipleOrderViewModel : BaseUserViewModel
    {
        private readonly IBasketService _basketService;
        private readonly ICurrencyService _currencyService;
        private readonly IOrderService _orderService;
        private readonly bool _storeSelectedLocation;

        private int _orderId;

        public string Amount { get; set; }

        public ReactiveCommand<Unit, Unit> Load { get; }

        public ReactiveCommand<Unit, Unit> Close { get; }

        public ReactiveCommand<Unit, Unit> MyOrder { get; }

        [ObservableAsProperty]
        public bool NavigatingToMyOrder { get; }

        public PaidMultipleOrderViewModel(IBasketService basketService = null, ICurrencyService currencyService = null, IOrderService orderService = null)
        {
            _basketService = basketService ?? Locator.Current.GetService<IBasketService>();
            _currencyService = currencyService ?? Locator.Current.GetService<ICurrencyService>();
            _orderService = orderService ?? Locator.Current.GetService<IOrderService>();

            // Closing the confirmation and asking for the orders both show the user's orders.
            Load = ReactiveCommand.Create(LoadExecute);
            Close = ReactiveCommand.CreateFromTask(CloseExecute);
            // MyOrder is the same command instance as Close, so running either one also drives
            // NavigatingToMyOrder.
            MyOrder = Close;
            Close.IsExecuting.ToPropertyEx(this, x => x.NavigatingToMyOrder);

            CommandExceptionHandler(Load, Close);
        }


        private void LoadExecute()
        {
            // The id is kept in a field before the basket is cleared, so Close can still match the
            // order afterwards.
            _orderId = _basketService.MultiplePaidOrder.orderId;

            _basketService.Clear();
        }

        private async Task CloseExecute(System.Threading.CancellationToken c)
        {
            // FirstOrDefault returns null when no fetched order has this id, and that null is
            // passed to Select unchanged.
            var apiOrder = (await _orderService.YourOrders()).FirstOrDefault(x => x.orderId == _orderId);

            _orderService.Select(apiOrder);

            await Navigator.FromOurMenuToMyOrders();
        }
    }
}
