/*
 * Lists the user's orders in two date views, today-or-earlier and after-today, toggled by IsToday,
 * and opens an order's detail when one is selected. Construction starts Load at once: Load fetches
 * locations, then sites, then orders, and assigning ApiOrders makes Populate fill Orders from the
 * Filter result. Populate adds rows with a short delay, and a fill counter lets a later fill cut
 * an earlier one short. Selecting a row maps it back to its ApiOrder, hands it to the order
 * service and pushes the detail screen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Evvoto.Mobile.Core.Interfaces;
using Evvoto.Mobile.Core.Models;
using Evvoto.Mobile.Core.Models.Api;
using Evvoto.Mobile.Core.ViewModel;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using I18NPortable;
using Splat;


namespace Evvoto.Mobile.Core.ViewModel
{
    public class YourDeliveryOrdersViewModel : BaseUserViewModel
    {
        private readonly IOrderService _orderService;

        readonly ILocationService _locationService;
        readonly ISiteService _siteService;
        /// <summary>
        /// Filled by LoadExecute and used by Filter to map each order to its row.
        /// </summary>
        List<ApiLocation> _locations;
        List<ApiSite> _sites;
        int _fills;


        [Reactive]
        public List<ApiOrder> ApiOrders { get; set; }

        [Reactive]
        public System.Collections.ObjectModel.ObservableCollection<OrderDoneViewModel> Orders { get; set; }

        [Reactive]
        public bool IsToday { get; set; }

        [Reactive]
        public ApiOrder Selected { get; set; }


        private ObservableAsPropertyHelper<bool> _loading;

        /// <summary>
        /// False before the helper is created in the constructor, and whenever neither ordering
        /// command is running.
        /// </summary>
        public bool Loading => _loading?.Value ?? false;

        [Reactive]
        public bool ShowStartOrdering { get; set; }


        public ReactiveCommand<Unit, List<ApiOrder>> Load { get; }

        public ReactiveCommand<Unit, Unit> ChangeDate { get; }

        public ReactiveCommand<OrderDoneViewModel, Unit> Select { get; }

        public ReactiveCommand<Unit, Unit> ShowDetail { get; }
        public ReactiveCommand<Unit, Unit> StartOrdering { get; }
        public ReactiveCommand<Unit, Unit> StartDeliveryOrdering { get; }

        public YourDeliveryOrdersViewModel(

            IOrderService orderService = null,
            ILocationService locationService = null,
            ISiteService siteService = null

                ) : base()
        {
            _orderService = orderService ?? Splat.Locator.Current.GetService<IOrderService>();


            _locationService = locationService ?? Splat.Locator.Current.GetService<ILocationService>();

            _siteService = siteService ?? Splat.Locator.Current.GetService<ISiteService>();


            Load = ReactiveCommand.CreateFromTask(LoadExecute);

            ChangeDate = ReactiveCommand.Create<Unit, Unit>(ChangeDateExecute);

            Select = ReactiveCommand.Create<OrderDoneViewModel, Unit>(SetSelected);

            ShowDetail = ReactiveCommand.CreateFromTask(ShowDetailExecute);

            StartOrdering =  ReactiveCommand.CreateFromTask(StartOrderingExecute);
            
            StartDeliveryOrdering =  ReactiveCommand.CreateFromTask(StartDeliveryOrderingExecute);

            // True while either StartOrdering or StartDeliveryOrdering is executing.
            _loading = StartOrdering.IsExecuting
                .CombineLatest(StartDeliveryOrdering.IsExecuting, (ordering, deliveryOrdering) => ordering || deliveryOrdering)
                .ToProperty(this, nameof(Loading));

            // When ApiOrders is null, Load fetches the orders and Loaded assigns them; a non-null
            // assignment then triggers the subscription that fills Orders.
            this.WhenAnyValue(x => x.ApiOrders)
                .Where(orders => orders == null)
                .Select(_ => Unit.Default)
                .InvokeCommand(Load)
                .DisposeWith(Disposables);

            Load.Subscribe(Loaded).DisposeWith(Disposables);

            this.WhenAnyValue(x => x.ApiOrders)
                .Where(x => x != null)
                .Subscribe(_ => ApiOrders = _)
                .DisposeWith(Disposables);

            this.WhenAnyValue(x => x.ApiOrders)
                .Where(x => x != null)
                .Subscribe(async x => await Populate(Filter(IsToday)))
                .DisposeWith(Disposables);


            // Selected is reset to null after the order is handed on, so choosing the same order
            // again still changes the property and fires. The reset value is null, which the
            // filter drops.
            this
                .WhenAnyValue(x => x.Selected)
                .Where(x => x != null)
                .Subscribe(async x =>
                {
                    Reorder(x);
                    OrderSelected(x);
                    await Navigator.Push<OrderDetailViewModel>(modal: false);
                })
                .DisposeWith(Disposables);


            // Skip(1) drops the initial false emitted at construction, when no orders are loaded
            // yet. Later toggles refill Orders from the ApiOrders already held, without reloading.
            this.WhenAnyValue(x => x.IsToday)
                .Skip(1)
                .Subscribe(async x =>
                {
                    await Populate(Filter(x));
                })
                .DisposeWith(Disposables);


            this.CommandExceptionHandler(Load);
            this.CommandExceptionHandler(StartOrdering, StartDeliveryOrdering);

        }



        /// <summary>
        /// Splits orders by local calendar date, newest first. With isToday false it keeps orders
        /// dated today or earlier; with true it keeps only those after today. With today the 10th,
        /// an order on the 10th shows only in the false view and one on the 11th only in the true
        /// view. The query is lazy, so the mapping with _locations and _sites runs while Populate
        /// enumerates it.
        /// </summary>
        IEnumerable<OrderDoneViewModel> Filter(bool isToday)
        {

            if (ApiOrders == null)
            {
                return new List<OrderDoneViewModel>();
            }

            return ApiOrders
                    .Where(x =>
                        !isToday ?
                        x.orderDate.ToLocalTime().Date <= DateTime.Today.Date :
                        x.orderDate.ToLocalTime().Date > DateTime.Today.Date)
                    .OrderByDescending(x => x.orderDate)
                    .Select(x => x.ToOrderDone(_locations, _sites));


        }


        async Task Populate(IEnumerable<OrderDoneViewModel> orders)
        {
            // A newer fill stops this one, so two fills never add to the list together.
            var fill = ++_fills;

            if (Orders == null)
            {
                Orders = new System.Collections.ObjectModel.ObservableCollection<OrderDoneViewModel>();
            }
            else
            {
                Orders.Clear();
            }

            foreach (var order in orders)
            {
                if (fill != _fills)
                {
                    return;
                }

                Orders.Add(order);
                // Each row is added 15 ms after the previous one, and this await is where a newer
                // fill can start. For example, fill 1 is mid-list when IsToday toggles; fill 2
                // sets the counter to 2 and clears the list, so fill 1 returns when it wakes.
                await Task.Delay(15);
            }

        }


        /// <summary>
        /// Locations and sites are stored before the orders are returned, so the lists Filter needs
        /// are in place by the time Loaded assigns ApiOrders.
        /// </summary>
        private async Task<List<ApiOrder>> LoadExecute()
        {

            var locations = await _locationService.GetAll();
            _locations = new List<ApiLocation>(locations);

            var sites = await _siteService.GetAll();
            _sites = new List<ApiSite>(sites);

            return await _orderService.YourOrders();
        }

        private void Loaded(List<ApiOrder> x)
        {
            ApiOrders = x;

        }


        private async void OrdersLoaded(List<ApiOrder> x)
        {
            await Populate(Filter(IsToday));
        }


        private Unit SetSelected(OrderDoneViewModel order)
        {

            // Matches the row's Id against each order's token. With no match, Selected becomes
            // null and the selection observer does nothing.
            Selected = ApiOrders
                .FirstOrDefault(x => x.token.Equals(order.Id));

            return Unit.Default;
        }





        /// <summary>
        /// Only flips IsToday; the IsToday observer does the refill.
        /// </summary>
        private Unit ChangeDateExecute(Unit x)
        {
            IsToday = !IsToday;
            return Unit.Default;
        }

        private async Task ShowDetailExecute()
        {
            await Navigator.Push<DeliveryDateSelectorViewModel>(modal: false);
        }

        private async Task StartOrderingExecute()
        {
            await Navigator.Push<OrderStepperViewModel>(modal: false);
        }

        private async Task StartDeliveryOrderingExecute()
        {
            await Navigator.Push<OrderStepperDeliveryViewModel>(modal: false);
        }

        private void Reorder(ApiOrder order)
        {
            _orderService.Select(order, false);

        }

        private void OrderSelected(ApiOrder x)
        {
            Selected = null;
        }

        async void OrdersFiltered(IEnumerable<OrderDoneViewModel> orders)
        {
            
            

            await Populate(orders);
        }
    }
}
