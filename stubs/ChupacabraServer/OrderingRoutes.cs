// Stand-in for the Chupacabra backend: the ordering routes (VAT types, delivery options, menus, products,
// time slots, points and promotion enquiries, checkout verify and confirm, orders, delivery addresses).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace ChupacabraServer
{
    public partial class Seed
    {
        public List<VatType> vatTypes { get; set; } = new List<VatType>();
        public List<DeliveryOption> deliveryOptions { get; set; } = new List<DeliveryOption>();
        public List<DeliveryLocation> deliveryLocations { get; set; } = new List<DeliveryLocation>();
        public List<OptionGroup> optionGroups { get; set; } = new List<OptionGroup>();
        public List<Option> options { get; set; } = new List<Option>();
        public List<Product> products { get; set; } = new List<Product>();
        public List<MenuCategory> menuCategories { get; set; } = new List<MenuCategory>();
        public List<Menu> menus { get; set; } = new List<Menu>();
        public List<Promotion> promotions { get; set; } = new List<Promotion>();
    }

    public class VatType
    {
        public int vatTypeId { get; set; }
        public string description { get; set; }
    }

    /// <summary>An order type a site offers; the first one of a site decides its checkout.</summary>
    public class DeliveryOption
    {
        public int siteId { get; set; }
        public int deliveryOptionId { get; set; }
        public string deliveryOptionDescription { get; set; }
        public bool requireNumber { get; set; }
        public int orderTypeId { get; set; }
        public string orderTypeDesc { get; set; }
    }

    public class DeliveryLocation
    {
        public int deliveryLocationId { get; set; }
        public string deliveryLocationName { get; set; }
        public decimal minimumCharge { get; set; }
        public decimal automaticCharge { get; set; }
        public List<int> siteIds { get; set; } = new List<int>();
    }

    public class OptionGroup
    {
        public int optionGroupId { get; set; }
        public string description { get; set; }
        public bool allowMultipleQuantities { get; set; }
        public int? minimumQuantity { get; set; }
        public int? maximumQuantity { get; set; }
    }

    public class Option
    {
        public int optionId { get; set; }
        public int optionGroupId { get; set; }
        public string description { get; set; }
        public decimal priceChange { get; set; }
    }

    public class Product
    {
        public int productId { get; set; }
        public int productGroupId { get; set; }
        public string description { get; set; }
        public string notes { get; set; }
        public decimal price { get; set; }
        public int prepTime { get; set; }
        public string imageUrl { get; set; }
        public double calories { get; set; }
        public List<int> optionIds { get; set; } = new List<int>();
    }

    /// <summary>A menu category, open from startTime to endTime on the given days (1 = Monday).</summary>
    public class MenuCategory
    {
        public int menuCategoryId { get; set; }
        public string description { get; set; }
        public string notes { get; set; }
        public string imageUrl { get; set; }
        public List<int> productIds { get; set; } = new List<int>();
        public List<int> days { get; set; } = new List<int>();
        public string startTime { get; set; }
        public string endTime { get; set; }
        public int leadTime { get; set; }
    }

    public class Menu
    {
        public int menuId { get; set; }
        public string description { get; set; }
        public List<int> siteIds { get; set; } = new List<int>();
        public List<int> menuCategoryIds { get; set; } = new List<int>();
    }

    /// <summary>A discount on each unit of a product bought at the given sites.</summary>
    public class Promotion
    {
        public string description { get; set; }
        public int productId { get; set; }
        public decimal discountValue { get; set; }
        public List<int> siteIds { get; set; } = new List<int>();
    }

    public class EnquiryProduct
    {
        public int productId { get; set; }
        public int productGroupId { get; set; }
        public int quantity { get; set; }
        public decimal price { get; set; }
        public decimal total { get; set; }
    }

    /// <summary>The body of the points and promotion enquiries.</summary>
    public class Enquiry
    {
        public int cardId { get; set; }
        public int siteId { get; set; }
        public decimal total { get; set; }
        public int vatTypeId { get; set; }
        public int orderTypeId { get; set; }
        public List<EnquiryProduct> products { get; set; } = new List<EnquiryProduct>();
    }

    public class TimeSlotRequest
    {
        public int[] productId { get; set; }
        public string timeSlot { get; set; }
        public int numberItems { get; set; }
    }

    public class CheckoutLineOption
    {
        public int productOptionId { get; set; }
        public float? qty { get; set; }
        public decimal price { get; set; }
        public string shortDescription { get; set; }
    }

    public class CheckoutLine
    {
        public int productId { get; set; }
        public int menuProductId { get; set; }
        public int productGroupId { get; set; }
        public string productGroupDescription { get; set; }
        public string shortDescription { get; set; }
        public float? qty { get; set; }
        public decimal price { get; set; }
        public decimal discount { get; set; }
        public List<CheckoutLineOption> orderLineOptions { get; set; } = new List<CheckoutLineOption>();
    }

    /// <summary>The basket the app asks to verify (ApiOrderCheckoutPost).</summary>
    public class CheckoutRequest
    {
        public int channelId { get; set; }
        public int addressId { get; set; }
        public int siteId { get; set; }
        public int locationId { get; set; }
        public string email { get; set; }
        public string orderDate { get; set; }
        public int cardId { get; set; }
        public decimal totalDiscounts { get; set; }
        public int vatTypeId { get; set; }
        public int deliveryLocationId { get; set; }
        public string deliveryLocationName { get; set; }
        public int orderTypeId { get; set; }
        public string specialInstructions { get; set; }
        public List<CheckoutLine> orderLines { get; set; } = new List<CheckoutLine>();
    }

    /// <summary>The payment the app confirms a checkout with (ApiOrderPayment).</summary>
    public class PaymentRequest
    {
        public string paymentId { get; set; }
        public string transactionId { get; set; }
        public string merchantId { get; set; }
        public string result { get; set; }
        public string reason { get; set; }
        public string paymentGateway { get; set; }
        public string paymentMethod { get; set; }
        public string date { get; set; }
        public decimal amount { get; set; }
        public string lastDigits { get; set; }
        public string cardType { get; set; }
        public int orderTypeId { get; set; }
        public string orderTypeInfo { get; set; }
        public int costCentreId { get; set; }
    }

    /// <summary>A verified basket waiting for its payment: one order, or several (verifyMultiple).</summary>
    public class Checkout
    {
        public string checkoutId { get; set; }
        public int userId { get; set; }
        public bool multiple { get; set; }
        public List<Order> orders { get; set; } = new List<Order>();
        public bool confirmed { get; set; }
    }

    public class Order
    {
        public int orderId { get; set; }
        public string token { get; set; }
        public int userId { get; set; }
        public DateTime orderDate { get; set; }
        public int orderStatusId { get; set; } = 1;
        public int channelId { get; set; }
        public int locationId { get; set; }
        public int siteId { get; set; }
        public int orderTypeId { get; set; }
        public string orderTypeInfo { get; set; }
        public int addressId { get; set; }
        public int costCentreId { get; set; }
        public string specialInstructions { get; set; }
        public string email { get; set; }
        public int vatTypeId { get; set; }
        public decimal priceTotal { get; set; }
        public decimal priceSubTotal { get; set; }
        public decimal totalDiscounts { get; set; }
        public bool isTest { get; set; }
        public DateTime createdAt { get; set; } = DateTime.UtcNow;
        public DateTime updatedAt { get; set; } = DateTime.UtcNow;
        public List<object> orderLines { get; set; } = new List<object>();
        public List<object> orderPayments { get; set; } = new List<object>();
        public int itemCount;
    }

    public partial class Store
    {
        private readonly List<Checkout> _checkouts = new List<Checkout>();
        private int _lastOrderId = 1000;

        public List<Order> Orders { get; } = new List<Order>();

        /// <summary>The points on the user's loyalty card (the loyalty routes' cards; a user without a card has none).</summary>
        public double CardPointsOf(int userId) => Seed.cards.FirstOrDefault(c => c.userId == userId)?.points ?? 0;

        public void SetCardPoints(int userId, double points)
        {
            var card = Seed.cards.FirstOrDefault(c => c.userId == userId) ?? this.NewCard(userId, Seed.loyalty.cardTypeId);
            card.points = points;
        }

        /// <summary>Takes the points off the user's card; false, and nothing taken, when the card has too few.</summary>
        public bool TakePoints(int userId, double points)
        {
            if (CardPointsOf(userId) < points)
                return false;
            SetCardPoints(userId, CardPointsOf(userId) - points);
            return true;
        }

        public IEnumerable<Menu> MenusOf(int siteId) => Seed.menus.Where(m => m.siteIds.Contains(siteId));

        public IEnumerable<MenuCategory> CategoriesOf(int siteId)
            => MenusOf(siteId).SelectMany(m => m.menuCategoryIds).Distinct().Select(id => Seed.menuCategories.First(c => c.menuCategoryId == id));

        /// <summary>The site's hours for the day of that date (1 = Monday ... 7 = Sunday), or null.</summary>
        public SiteTime SiteTimeOn(Site site, DateTime date)
        {
            var day = date.DayOfWeek == DayOfWeek.Sunday ? 7 : (int)date.DayOfWeek;
            return site.siteTimes.FirstOrDefault(t => t.dayOfWeek == day);
        }

        /// <summary>
        /// Why a collection time cannot take that many more items, or null when it can: the time must be
        /// today, not past, within the site's ordering hours, and the site's orders for that time (with these
        /// items) may hold at most the site's maxItems for the day.
        /// </summary>
        public string SlotProblem(Site site, DateTime time, int items)
        {
            var hours = SiteTimeOn(site, time);
            if (time.Date != DateTime.Today || time < DateTime.Now.AddMinutes(-1) || hours == null
                || time.TimeOfDay < TimeSpan.Parse(hours.startTimeOrdering, CultureInfo.InvariantCulture)
                || time.TimeOfDay > TimeSpan.Parse(hours.endTimeOrdering, CultureInfo.InvariantCulture))
                return "This collection time is not available";
            var taken = Orders.Where(o => o.siteId == site.siteId && o.orderDate == time).Sum(o => o.itemCount);
            return taken + items > hours.maxItems ? "This collection time is full" : null;
        }

        public decimal DiscountOf(int siteId, int productId)
            => Seed.promotions.Where(p => p.productId == productId && p.siteIds.Contains(siteId)).Sum(p => p.discountValue);

        /// <summary>
        /// Checks one order of a basket against the site's menu (products, prices, options and their groups'
        /// rules), its number of items and, for collection and table orders, the time; prices it on the way.
        /// </summary>
        public (Order order, IResult error) Price(User user, CheckoutRequest body)
        {
            var site = Seed.sites.FirstOrDefault(s => s.siteId == body.siteId && s.enabled);
            if (site == null)
                return (null, Error(400, "SITE_NOT_FOUND", "Site not found"));
            if (body.orderLines == null || body.orderLines.Count == 0)
                return (null, Error(400, "EMPTY_ORDER", "The order has no items"));
            if (!DateTimeOffset.TryParse(body.orderDate, CultureInfo.InvariantCulture, DateTimeStyles.None, out var date))
                return (null, Error(400, "INVALID_ORDER_DATE", "The order date is not valid"));
            var time = date.LocalDateTime;
            var hours = SiteTimeOn(site, time);
            if (hours == null || body.orderLines.Count > hours.maxItems)
                return (null, Error(400, "TOO_MANY_ITEMS", $"An order may hold at most {hours?.maxItems ?? 0} items"));
            if (body.orderTypeId == 1 || body.orderTypeId == 4)
            {
                var problem = SlotProblem(site, time, body.orderLines.Count);
                if (problem != null)
                    return (null, Error(400, "SLOT_UNAVAILABLE", problem));
            }
            else if (time.Date < DateTime.Today)
                return (null, Error(400, "INVALID_ORDER_DATE", "The order date has passed"));
            if (body.orderTypeId == 2 && !Seed.addresses.Any(a => a.userId == user.userId && a.addressId == body.addressId))
                return (null, Error(400, "ADDRESS_NOT_FOUND", "The delivery address was not found"));

            var menu = CategoriesOf(site.siteId).SelectMany(c => c.productIds).ToHashSet();
            var order = new Order
            {
                userId = user.userId, orderDate = time, channelId = body.channelId, locationId = site.locationId,
                siteId = site.siteId, orderTypeId = body.orderTypeId, addressId = body.addressId, email = user.email,
                specialInstructions = body.specialInstructions, vatTypeId = body.vatTypeId, itemCount = body.orderLines.Count
            };
            foreach (var line in body.orderLines)
            {
                var product = Seed.products.FirstOrDefault(p => p.productId == line.productId);
                if (product == null || !menu.Contains(product.productId))
                    return (null, Error(400, "PRODUCT_NOT_AVAILABLE", $"{line.shortDescription} is not on this site's menu"));
                if (line.price != product.price)
                    return (null, Error(400, "PRICE_CHANGED", $"The price of {product.description} has changed"));
                var options = new List<object>();
                var linePrice = product.price;
                foreach (var chosen in line.orderLineOptions ?? new List<CheckoutLineOption>())
                {
                    var option = Seed.options.FirstOrDefault(o => o.optionId == chosen.productOptionId);
                    if (option == null || !product.optionIds.Contains(option.optionId) || chosen.price != option.priceChange)
                        return (null, Error(400, "PRICE_CHANGED", $"The options of {product.description} have changed"));
                    var qty = (decimal)(chosen.qty ?? 1);
                    linePrice += option.priceChange * qty;
                    options.Add(new { orderLineOptionId = Guid.NewGuid().ToString("N"), productOptionId = option.optionId, shortDescription = option.description, qty, price = option.priceChange, vat = 0m, vatable = true });
                }
                foreach (var group in product.optionIds.Select(id => Seed.options.First(o => o.optionId == id).optionGroupId).Distinct()
                             .Select(id => Seed.optionGroups.First(g => g.optionGroupId == id)))
                {
                    var count = (line.orderLineOptions ?? new List<CheckoutLineOption>())
                        .Where(o => Seed.options.Any(x => x.optionId == o.productOptionId && x.optionGroupId == group.optionGroupId))
                        .Sum(o => (int)(o.qty ?? 1));
                    if (count < (group.minimumQuantity ?? 0) || (group.maximumQuantity > 0 && count > group.maximumQuantity))
                        return (null, Error(400, "OPTIONS_NOT_VALID", $"{product.description}: choose {group.minimumQuantity} to {group.maximumQuantity} {group.description}"));
                }
                order.priceTotal += linePrice;
                order.totalDiscounts += DiscountOf(site.siteId, product.productId);
                order.orderLines.Add(new
                {
                    orderLineId = Guid.NewGuid().ToString("N"), productId = product.productId, shortDescription = product.description,
                    productGroupId = line.productGroupId, productGroupDescription = line.productGroupDescription, qty = 1,
                    price = product.price, vat = 0m, discount = DiscountOf(site.siteId, product.productId), vatable = true, orderLineOptions = options
                });
            }
            order.priceSubTotal = order.priceTotal;
            return (order, null);
        }

        public Checkout NewCheckout(User user, bool multiple, List<Order> orders)
        {
            var checkout = new Checkout { checkoutId = Guid.NewGuid().ToString("N"), userId = user.userId, multiple = multiple, orders = orders };
            _checkouts.Add(checkout);
            return checkout;
        }

        /// <summary>
        /// Pays a verified checkout and makes its orders: points are taken off the card (100 points a pound), a
        /// balance payment off its balance, a cost centre charged must be the user's, other payments must have
        /// succeeded (a card payment with the Judo receipt of the amount due). Null error and the orders made, or
        /// the error.
        /// </summary>
        public (List<Order> orders, IResult error) Confirm(User user, string checkoutId, PaymentRequest payment, bool multiple)
        {
            var checkout = _checkouts.FirstOrDefault(c => c.checkoutId == checkoutId && c.userId == user.userId && c.multiple == multiple);
            if (checkout == null || checkout.confirmed)
                return (null, Error(404, "CHECKOUT_NOT_FOUND", "Checkout not found or already confirmed"));
            var due = checkout.orders.Sum(o => Math.Max(o.priceTotal - o.totalDiscounts, 0));
            if (payment.paymentMethod == "POINTS")
            {
                if (!TakePoints(user.userId, (double)(due * 100)))
                    return (null, Error(400, "INSUFFICIENT_POINTS", "There are not enough points on the card to pay this order"));
            }
            else if (payment.paymentMethod == "BALANCE" || payment.paymentMethod == "COSTCENTRE")
            {
                var refused = TakeAccountPayment(user, payment, due);
                if (refused != null)
                    return (null, refused);
            }
            else if (due > 0 && !string.Equals(payment.result, "success", StringComparison.OrdinalIgnoreCase))
                return (null, Error(400, "PAYMENT_NOT_SUCCESSFUL", "The payment did not succeed"));
            else if (due > 0 && payment.paymentMethod == "CARD")
            {
                // Paid with the card payment service: its receipt of this amount, with the payment's reference, not used before.
                var receipt = Seed.judo.Payment(payment.transactionId, payment.paymentId, due);
                if (receipt == null)
                    return (null, Error(400, "PAYMENT_NOT_SUCCESSFUL", "The card payment has no receipt of this order's payment"));
                receipt.usedFor = "checkout " + checkoutId;
            }
            checkout.confirmed = true;
            foreach (var order in checkout.orders)
            {
                order.orderId = ++_lastOrderId;
                order.token = $"{order.orderId}-{Random.Shared.Next(1000, 9999)}";
                order.orderTypeInfo = payment.orderTypeInfo;
                order.costCentreId = payment.paymentMethod == "COSTCENTRE" ? payment.costCentreId : 0;
                order.orderStatusId = 2;
                order.orderPayments.Add(new
                {
                    orderPaymentId = order.orderId, paymentId = payment.paymentId, transactionId = payment.transactionId,
                    paymentGateway = payment.paymentGateway, paymentMethod = payment.paymentMethod, merchantId = payment.merchantId,
                    orderId = order.orderId, date = DateTime.UtcNow, amount = Math.Max(order.priceTotal - order.totalDiscounts, 0),
                    result = payment.result, reason = payment.reason, lastDigits = payment.lastDigits, cardType = payment.cardType
                });
                Orders.Add(order);
            }
            return (checkout.orders, null);
        }
    }

    public static class OrderingRoutes
    {
        private static object ToApi(this Store store, Product product, MenuCategory category) => new
        {
            productId = product.productId,
            menuProductId = category.menuCategoryId * 1000 + product.productId,
            description = product.description,
            notes = product.notes,
            price = product.price,
            calories = product.calories,
            Product = new
            {
                productId = product.productId,
                productGroupId = product.productGroupId,
                imageUrl = product.imageUrl,
                prepTime = product.prepTime,
                productOptions = product.optionIds.Select(id => store.Seed.options.First(o => o.optionId == id)).Select(o => new
                {
                    priceChange = o.priceChange,
                    Option = new
                    {
                        o.optionId, o.optionGroupId, o.description, o.priceChange,
                        OptionGroup = store.Seed.optionGroups.First(g => g.optionGroupId == o.optionGroupId)
                    }
                })
            }
        };

        /// <summary>The category's times, one a day; the service numbers these days from Sunday (1) to Saturday (7).</summary>
        private static IEnumerable<object> TimesOf(MenuCategory category) => category.days.Select(day => new
        {
            menuCategoryTimeId = category.menuCategoryId * 10 + day, category.menuCategoryId, dayOfWeek = day % 7 + 1,
            category.startTime, category.endTime, category.leadTime, maxItems = 0, maxOrders = 0, actionTypeId = 2
        });

        private static bool OpenAt(MenuCategory category, DateTime time)
        {
            var day = time.DayOfWeek == DayOfWeek.Sunday ? 7 : (int)time.DayOfWeek;
            return category.days.Contains(day)
                   && time.TimeOfDay >= TimeSpan.Parse(category.startTime, CultureInfo.InvariantCulture)
                   && time.TimeOfDay <= TimeSpan.Parse(category.endTime, CultureInfo.InvariantCulture);
        }

        private static object ToApi(this Order order) => new
        {
            order.orderId, order.token, orderDate = DateTime.SpecifyKind(order.orderDate.ToUniversalTime(), DateTimeKind.Utc),
            order.orderStatusId, order.channelId, order.locationId, order.siteId, order.orderTypeId, order.orderTypeInfo,
            order.specialInstructions, order.email, currencyId = 0, order.priceTotal, order.priceSubTotal, order.totalDiscounts,
            totalPriceGBP = order.priceTotal - order.totalDiscounts, order.isTest, createdBy = order.userId, updatedBy = order.userId,
            order.vatTypeId, order.createdAt, order.updatedAt, order.orderLines, order.orderPayments
        };

        public static void MapOrderingRoutes(this WebApplication app, Store store)
        {
            app.MapGet("/vatType", (HttpContext context) => store.WithUser(context, user => Results.Json(store.Seed.vatTypes)));

            app.MapGet("/sites/{siteId:int}/deliveryoptions", (HttpContext context, int siteId) => store.WithUser(context, user =>
                Results.Json(store.Seed.deliveryOptions.Where(o => o.siteId == siteId))));

            app.MapGet("/deliveryLocations", (HttpContext context) => store.WithUser(context, user =>
                Results.Json(store.Seed.deliveryLocations.Select(l => new
                {
                    l.deliveryLocationId, l.deliveryLocationName, l.minimumCharge, l.automaticCharge,
                    sites = l.siteIds.Select(id => new { siteId = id, siteName = store.Seed.sites.FirstOrDefault(s => s.siteId == id)?.description })
                }))));

            // The site's menus with every category and product in them (the app filters by day and time itself).
            app.MapGet("/sites/{siteId:int}/fullmenu", (HttpContext context, int siteId) => store.WithUser(context, user =>
                Results.Json(store.MenusOf(siteId).Select(m => new
                {
                    m.menuId, m.description, createdAt = DateTime.UtcNow, updatedAt = DateTime.UtcNow,
                    menuCategories = m.menuCategoryIds.Select(id => store.Seed.menuCategories.First(c => c.menuCategoryId == id)).Select(c => new
                    {
                        c.menuCategoryId, c.description, available = true,
                        menuProducts = c.productIds.Select(p => store.ToApi(store.Seed.products.First(x => x.productId == p), c))
                    })
                }))));

            // The categories (product groups) open today at the preferred collection time.
            app.MapGet("/sites/{siteId:int}/menus", (HttpContext context, int siteId, string preferredCollectionTime) => store.WithUser(context, user =>
            {
                if (!TimeSpan.TryParse(preferredCollectionTime, CultureInfo.InvariantCulture, out var time))
                    return Store.Error(400, "INVALID_TIME", "The preferred collection time is not valid");
                return Results.Json(store.CategoriesOf(siteId).Where(c => OpenAt(c, DateTime.Today + time)).Select(c => new { groupId = c.menuCategoryId }));
            }));

            // The menu's categories with their pictures and notes, and their times.
            app.MapGet("/menucategories/{menuId:int}", (HttpContext context, int menuId) => store.WithUser(context, user =>
            {
                var menu = store.Seed.menus.FirstOrDefault(m => m.menuId == menuId);
                return menu == null
                    ? Store.Error(404, "MENU_NOT_FOUND", "Menu not found")
                    : Results.Json(menu.menuCategoryIds.Select(id => store.Seed.menuCategories.First(c => c.menuCategoryId == id))
                        .Select(c => new { c.menuCategoryId, c.description, c.notes, c.imageUrl, available = true, menuCategoryTimes = TimesOf(c) }));
            }));

            app.MapGet("/menucategoriesTimes/{menuCategoryId:int}", (HttpContext context, int menuCategoryId) => store.WithUser(context, user =>
            {
                var category = store.Seed.menuCategories.FirstOrDefault(c => c.menuCategoryId == menuCategoryId);
                return category == null ? Store.Error(404, "MENU_CATEGORY_NOT_FOUND", "Menu category not found") : Results.Json(TimesOf(category));
            }));

            // The answer is empty when the site can still take the items then, and lists the requested time when not.
            app.MapPost("/sites/{siteId:int}/timeSlots", (HttpContext context, int siteId, TimeSlotRequest body) => store.WithUser(context, user =>
            {
                var site = store.Seed.sites.FirstOrDefault(s => s.siteId == siteId && s.enabled);
                if (site == null)
                    return Store.Error(404, "SITE_NOT_FOUND", "Site not found");
                if (!TimeSpan.TryParse(body.timeSlot, CultureInfo.InvariantCulture, out var utc))
                    return Store.Error(400, "INVALID_TIME", "The time slot is not valid");
                var time = DateTime.SpecifyKind(DateTime.UtcNow.Date + utc, DateTimeKind.Utc).ToLocalTime();
                return Results.Json(store.SlotProblem(site, time, body.numberItems) == null ? new string[0] : new[] { body.timeSlot });
            }));

            // The points a basket earns on the card: pointsPerPound for each whole pound.
            app.MapPost("/cards/pointsenquiry", (HttpContext context, Enquiry body) => store.WithUser(context, user =>
                Results.Json(new { pointsEarned = store.PointsEarned(Math.Floor(body.total)) })));

            // One entry a product on promotion at the site, with the discount for its quantity.
            app.MapPost("/cards/promotionenquiry", (HttpContext context, Enquiry body) => store.WithUser(context, user =>
                Results.Json(body.products
                    .Where(p => store.DiscountOf(body.siteId, p.productId) > 0)
                    .Select(p => new { productId = p.productId, discountValue = store.DiscountOf(body.siteId, p.productId) * p.quantity }))));

            app.MapPost("/checkout/verify", (HttpContext context, CheckoutRequest body, int? vatTypeId) => store.WithUser(context, user =>
            {
                if (vatTypeId.HasValue)
                    body.vatTypeId = vatTypeId.Value;
                var (order, error) = store.Price(user, body);
                if (error != null)
                    return error;
                var checkout = store.NewCheckout(user, false, new List<Order> { order });
                return Results.Json(new { checkout.checkoutId, order.priceTotal, order.totalDiscounts });
            }));

            // One order a delivery time, paid together.
            app.MapPost("/checkout/verifyMultiple", (HttpContext context, List<CheckoutRequest> body) => store.WithUser(context, user =>
            {
                if (body == null || body.Count == 0)
                    return Store.Error(400, "EMPTY_ORDER", "The order has no items");
                var orders = new List<Order>();
                foreach (var request in body)
                {
                    var (order, error) = store.Price(user, request);
                    if (error != null)
                        return error;
                    orders.Add(order);
                }
                var checkout = store.NewCheckout(user, true, orders);
                return Results.Json(new
                {
                    checkout.checkoutId,
                    priceTotal = orders.Sum(o => o.priceTotal),
                    priceSubTotal = orders.Sum(o => o.priceSubTotal),
                    totalVat = 0,
                    totalDiscounts = (long)Math.Round(orders.Sum(o => o.totalDiscounts)),
                    orders = orders.Select(o => new { checkoutId = checkout.checkoutId, o.priceTotal, o.totalDiscounts })
                });
            }));

            app.MapPost("/checkout/{checkoutId}/confirm", (HttpContext context, string checkoutId, PaymentRequest body) => store.WithUser(context, user =>
            {
                var (orders, error) = store.Confirm(user, checkoutId, body, false);
                if (error != null)
                    return error;
                var order = orders[0];
                return Results.Json(new { order.orderId, order.orderTypeId, order.priceTotal, order.totalDiscounts });
            }));

            app.MapPost("/checkout/{checkoutId}/confirmMutiple", (HttpContext context, string checkoutId, PaymentRequest body) => store.WithUser(context, user =>
            {
                var (orders, error) = store.Confirm(user, checkoutId, body, true);
                if (error != null)
                    return error;
                var first = orders[0];
                return Results.Json(new
                {
                    first.orderId, first.orderTypeId, priceTotal = orders.Sum(o => o.priceTotal), totalDiscounts = orders.Sum(o => o.totalDiscounts),
                    first.channelId, first.siteId, first.locationId, first.email, first.orderDate, currencyId = 0, first.isTest,
                    first.orderStatusId, priceSubTotal = orders.Sum(o => o.priceSubTotal), first.token, first.orderTypeInfo,
                    Orders = orders.Select(o => o.ToApi())
                });
            }));

            app.MapGet("/orders/myOrders", (HttpContext context) => store.WithUser(context, user =>
                Results.Json(store.Orders.Where(o => o.userId == user.userId).OrderByDescending(o => o.orderDate).Select(o => o.ToApi()))));

            // The stand-in's own controls for tests and runs: the points on a user's card, and the order type a
            // site offers first.
            app.MapPost("/standin/cardPoints", (string email, double points) =>
            {
                lock (store.Lock)
                {
                    var user = store.FindUser(email);
                    if (user == null)
                        return Results.NotFound();
                    store.SetCardPoints(user.userId, points);
                    return Results.Ok();
                }
            });

            app.MapPost("/standin/orderType", (int siteId, int orderTypeId) =>
            {
                lock (store.Lock)
                {
                    var option = store.Seed.deliveryOptions.FirstOrDefault(o => o.siteId == siteId && o.orderTypeId == orderTypeId)
                                 ?? new DeliveryOption { siteId = siteId, deliveryOptionId = store.NextId(store.Seed.deliveryOptions, o => o.deliveryOptionId), orderTypeId = orderTypeId };
                    store.Seed.deliveryOptions.Remove(option);
                    store.Seed.deliveryOptions.Insert(0, option);
                    return Results.Ok();
                }
            });
        }
    }
}
