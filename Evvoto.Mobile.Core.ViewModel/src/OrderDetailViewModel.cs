/*
 * Shows one order taken from the order service. The first non-null selection runs Load, which
 * calls SetValues. SetValues finds the order's site, works out that site's ordering hours for the
 * order's weekday, and formats the date, time, totals, card digits, token suffix and product
 * lines, then clears the service's selection. Loading mirrors Load while it runs. Close goes home
 * or back depending on the service's CleanStack flag.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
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
    public class OrderDetailViewModel : BaseUserViewModel
    {
        private readonly IOrderService _orderService;
        private readonly ICurrencyService _currencyService;
        private readonly ISiteService _siteService;
        private readonly bool hasHighlights;
        [Reactive] public ApiSite Site { get; set; }
        [Reactive] public string OrderNumber { get; set; }
        [Reactive] public string CollectionDate { get; set; }
        [Reactive] public string CollectionTime { get; set; }
        [Reactive] public string TableNumber { get; set; }
        [Reactive] public string SelectedLocation { get; set; }
        [Reactive] public string TotalPrice { get; set; }
        [Reactive] public string ShortTotalPrice { get; set; }
        [Reactive] public string TotalDiscount { get; set; }
        [Reactive] public string CardType { get; set; }
        [Reactive] public string LastDigits { get; set; }
        [Reactive] public string TypeImage { get; set; }
        [Reactive] public string OrderToken { get; set; }
        [Reactive] public string OpeningTime { get; set; }
        [Reactive] public bool AdjustedTotal { get; set; }
        [Reactive] public ObservableCollection<OrderDetailProductViewModel> Products { get; set; }

        private ObservableAsPropertyHelper<bool> loadingExtensions;

        [ObservableAsProperty]
        public bool Loading => loadingExtensions?.Value ?? false;

        public ReactiveCommand<Unit, Unit> Load { get; }

        public ReactiveCommand<Unit, Unit> Close { get; }

        public OrderDetailViewModel(IOrderService orderService = null, ICurrencyService currencyService = null, ISiteService siteService = null)
        {
            _orderService = orderService ?? Locator.Current.GetService<IOrderService>();
            _currencyService = currencyService ?? Locator.Current.GetService<ICurrencyService>();
            _siteService = siteService ?? Locator.Current.GetService<ISiteService>();

            Load = ReactiveCommand.CreateFromTask(SetValues);
            // Loading is true for exactly as long as a Load execution is in progress.
            Load.IsExecuting.ToPropertyEx(this, x => x.Loading);

            // Loads the order selected when the page opens (SetValues clears the selection at the
            // end); a page closed before does not take, and clear, the orders selected later.
            _orderService.WhenAnyValue(x => x.Selected).Where(x => x != null).Take(1)
                .Select(_ => Unit.Default).InvokeCommand(Load).DisposeWith(Disposables);

            Close = ReactiveCommand.CreateFromTask(_ =>
            {
                // With CleanStack set, Close goes straight to home instead of popping one page.
                if (_orderService.CleanStack)
                    return Navigator.FromOrderDetailToHome();
                return Navigator.Back();
            });

            this.CommandExceptionHandler(Close, Load);
        }

        private async Task SetValues()
        {
            var order = _orderService.Selected;
            var sites = await _siteService.GetAll();
            // The site is matched by siteId; Site and the local site hold the same lookup result.
            var site = sites.FirstOrDefault(x => x.siteId == order.siteId);
            Site = sites.FirstOrDefault(x => x.siteId == order.siteId);
            var siteTimes = site.siteTimes;

            // DayOfWeek numbers Sunday as 0, so Sunday is remapped to 7, giving Monday 1 through
            // Sunday 7 for the siteTimes lookup. For example, Sunday gives 0, which becomes 7, and
            // Wednesday stays 3.
            var dayOfWeek = (int)order.orderDate.ToLocalTime().DayOfWeek;
            var parsed = dayOfWeek == 0 ? 7 : dayOfWeek;

            var day = siteTimes.FirstOrDefault(x => x.dayOfWeek == parsed);

            // AdjustedTotal is true whenever the subtotal and the final total differ.
            AdjustedTotal = order.priceSubTotal != order.priceTotal;
            // If the site has no entry for that weekday, the opening time is left empty.
            OpeningTime = day != null ? day.startTimeOrdering + " - " + day.endTimeOrdering : string.Empty;
            OrderNumber = order.orderId.ToString();
            CollectionDate = GetCollectionDate(order.orderDate.ToLocalTime());
            // The time and the collection date are both converted to local time.
            CollectionTime = order.orderDate.ToLocalTime().ToString("HH:mm");

            // TableNumber is set only when orderTypeInfo has visible text; otherwise it keeps
            // whatever value it had before.
            if (!string.IsNullOrEmpty(order.orderTypeInfo) && !string.IsNullOrWhiteSpace(order.orderTypeInfo))
            {
                TableNumber = "OrderDetail.OrderTypeInfo".Translate(order.orderTypeInfo);
            }

            SelectedLocation = site?.description.Trim();
            // The displayed totals subtract the discounts from the total, so a total of 10 with
            // discounts of 2 is formatted as 8. TotalDiscount shows the raw discount with a "pts"
            // suffix instead of currency.
            TotalPrice = _currencyService.Format(order.priceTotal - order.totalDiscounts);
            ShortTotalPrice = _currencyService.Format(order.priceTotal - order.totalDiscounts);
            TotalDiscount = $"{order.totalDiscounts}pts";
            var payment = order.orderPayments.FirstOrDefault();
            LastDigits = payment?.lastDigits;
            // Keeps the last dash-separated part of the token, so "ab-cd-ef" gives "ef". A blank
            // token or one with no dash gives an empty string.
            OrderToken = string.IsNullOrWhiteSpace(order.token) || !order.token.Contains('-') ? "" : order.token.Split('-').Last();
            Products = new ObservableCollection<OrderDetailProductViewModel>(order.orderLines.Select(x => new OrderDetailProductViewModel(x)).ToList());
            // The selection is cleared only after every field above has been read from the order,
            // and the current CleanStack value is passed along with it.
            _orderService.Select(null, _orderService.CleanStack);
        }

        private string GetCollectionDate(DateTime orderDate)
        {
            // For an order dated today, the translated "Today" label is prefixed to the date. Any
            // other day shows only the date in "dd MMM yyyy" form.
            return orderDate.Date != DateTime.Today.Date ? orderDate.ToString("dd MMM yyyy") : $"{"OrderDetail.Today".Translate()}, {orderDate:dd MMM yyyy}";
        }
    }
}
