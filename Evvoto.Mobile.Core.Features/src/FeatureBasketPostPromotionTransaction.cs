/*
 * Reports a paid basket to the remote service as a promotion transaction. Each Execute overload
 * sums a basket total, then the matching Setup overload builds one of three request shapes from
 * the basket service's current payment type: points, cashless, or card for any other type. Only
 * the card shape carries the order id and card type. Points sends the discounted total scaled by
 * 100, and cashless sends the undiscounted total. Every shape lists one entry per distinct basket
 * item, each with quantity 1 and zero VAT.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Evvoto.Chupacabra;
using Evvoto.Chupacabra.Models.Request;
using Evvoto.Mobile.Core.Interfaces;
using Evvoto.Mobile.Core.Models;
using Evvoto.Mobile.Core.Models.Api;
using DynamicData;
using Splat;

namespace Evvoto.Mobile.Core.Features
{
    public class FeatureBasketPostPromotionTransaction : CancellableFeature, IFeatureBasketPostPromotionTransaction
    {
        private readonly IChupacabraService _chupacabraService;
        private readonly IUserService _userService;
        private readonly IAppConfig _appConfig;
        private readonly IBasketService _basketService;

        /// <summary>
        /// Any argument left null is taken from Splat's service locator when the feature is built.
        /// </summary>
        public FeatureBasketPostPromotionTransaction(
            IChupacabraService chupacabraService = null,
            IUserService userService = null,
            IAppConfig appConfig = null,
            IBasketService basketService = null)
        {
            _chupacabraService = chupacabraService ?? Locator.Current.GetService<IChupacabraService>();
            _userService = userService ?? Locator.Current.GetService<IUserService>();
            _appConfig = appConfig ?? Locator.Current.GetService<IAppConfig>();
            _basketService = basketService ?? Locator.Current.GetService<IBasketService>();
        }

        /// <summary>
        /// For a single paid order, extras count once each whatever their quantity; an empty basket
        /// sums to 0.
        /// </summary>
        public async Task Execute(SourceCache<BasketProduct, string> products, ApiPaidOrder paidOrder)
        {
            // Example: a 2.50 product with extras of 0.30 and 0.20 gives 3.00.
            var total = products.Items.Select(x => x.ProductPrice).Sum() + products.Items.Select(x => x.Extras.Select(e => e.Price).Sum()).Sum();
            var p = Setup(total, products, paidOrder);
            // The request is sent with the inherited cancellation token, and a failing call
            // surfaces through the returned task.
            await _chupacabraService.PromotionTransaction(p, CancellationToken.Token);
        }

        public async Task Execute(SourceCache<BasketProduct, string> products, ApiMultiplePaidOrder multiplePaidOrder)
        {
            // Extras marked IsMultiple count price times quantity. A 2.50 product with a 0.30
            // extra at quantity 3 and a plain 0.20 extra gives 2.50 + 0.90 + 0.20 = 3.60.
            var total = products.Items.Select(x => x.ProductPrice).Sum() + products.Items.Select(x => x.Extras.Select(e => e.IsMultiple ? e.Price * e.Quantity : e.Price).Sum()).Sum();
            var p = Setup(total, products, multiplePaidOrder);
            await _chupacabraService.PromotionTransaction(p, CancellationToken.Token);
        }

        /// <summary>
        /// Builds the single-order request. Each product entry's Price adds its extras' prices,
        /// while its Total stays the bare product price.
        /// </summary>
        private GetPromotionTransactionPost Setup(decimal total, SourceCache<BasketProduct, string> products, ApiPaidOrder paidOrder)
        {
            // The payment type is read from the shared basket service at call time, so it must be
            // set before Execute runs.
            if (_basketService.PaymentType == PaymentType.Points)
            {
                // PointsAmount is the discounted total times 100, cut to an int toward zero. A
                // total of 3.00 with 0.50 in discounts gives 250, and a discounted total of 2.505
                // gives 250 rather than 250.5.
                return new GetPromotionTransactionPost
                {
                    CardId = _userService.CardId,
                    ChannelId = _appConfig.ChannelId,
                    SiteId = _userService.SiteId,
                    PointsAmount = (int)((total - paidOrder.totalDiscounts) * 100),
                    Total = total,
                    VatTypeId = _basketService.VatType,
                    OrderTypeId = paidOrder.orderTypeId,
                    Products = products.Items.Distinct().Select(p => new GetPromotionProduct
                    {
                        ProductId = p.ProductId,
                        ProductGroupId = p.GroupId,
                        Price = p.ProductPrice + p.Extras.Sum(x => x.Price),
                        Quantity = 1,
                        Total = p.ProductPrice,
                        Vat = 0
                    }).ToList()
                };
            }

            // Cashless sends the full total as CashlessAmount, with no discount subtracted and no
            // order id.
            if (_basketService.PaymentType == PaymentType.Cashless)
            {
                return new GetPromotionTransactionPost
                {
                    CardId = _userService.CardId,
                    ChannelId = _appConfig.ChannelId,
                    SiteId = _userService.SiteId,
                    CashlessAmount = total,
                    Total = total,
                    VatTypeId = _basketService.VatType,
                    OrderTypeId = paidOrder.orderTypeId,
                    Products = products.Items.Distinct().Select(p => new GetPromotionProduct
                    {
                        ProductId = p.ProductId,
                        ProductGroupId = p.GroupId,
                        Price = p.ProductPrice + p.Extras.Sum(x => x.Price),
                        Quantity = 1,
                        Total = p.ProductPrice,
                        Vat = 0
                    }).ToList()
                };
            }

            // Any payment type other than Points or Cashless lands here. CardAmount is the total
            // minus discounts, and this is the only shape that carries OrderId and CardTypeId.
            return new GetPromotionTransactionPost
            {
                CardId = _userService.CardId,
                ChannelId = _appConfig.ChannelId,
                SiteId = _userService.SiteId,
                Total = total,
                CardAmount = total - paidOrder.totalDiscounts,
                CardTypeId = _appConfig.CardTypeId,
                OrderId = paidOrder.orderId,
                VatTypeId = _basketService.VatType,
                OrderTypeId = paidOrder.orderTypeId,
                Products = products.Items.Distinct().Select(p => new GetPromotionProduct
                {
                    ProductId = p.ProductId,
                    ProductGroupId = p.GroupId,
                    Price = p.ProductPrice + p.Extras.Sum(x => x.Price),
                    Quantity = 1,
                    Total = p.ProductPrice,
                    Vat = 0
                }).ToList()
            };
        }

        /// <summary>
        /// Builds the multiple-order request with the same three branches. Here each product
        /// entry's Price is the bare product price, even though the Execute total includes extras
        /// weighted by quantity.
        /// </summary>
        private GetPromotionTransactionPost Setup(decimal total, SourceCache<BasketProduct, string> products, ApiMultiplePaidOrder paidOrder)
        {
            // Discounts here come from the multiple paid order; a total of 10.00 with 1.25 off
            // gives 875.
            if (_basketService.PaymentType == PaymentType.Points)
            {
                return new GetPromotionTransactionPost
                {
                    CardId = _userService.CardId,
                    ChannelId = _appConfig.ChannelId,
                    SiteId = _userService.SiteId,
                    PointsAmount = (int)((total - paidOrder.totalDiscounts) * 100),
                    Total = total,
                    VatTypeId = _basketService.VatType,
                    OrderTypeId = paidOrder.orderTypeId,
                    Products = products.Items.Distinct().Select(p => new GetPromotionProduct
                    {
                        ProductId = p.ProductId,
                        ProductGroupId = p.GroupId,
                        Price = p.ProductPrice,
                        Quantity = 1,
                        Total = p.ProductPrice,
                        Vat = 0
                    }).ToList()
                };
            }

            // As in the single-order branch, CashlessAmount is the undiscounted total.
            if (_basketService.PaymentType == PaymentType.Cashless)
            {
                return new GetPromotionTransactionPost
                {
                    CardId = _userService.CardId,
                    ChannelId = _appConfig.ChannelId,
                    SiteId = _userService.SiteId,
                    CashlessAmount = total,
                    Total = total,
                    VatTypeId = _basketService.VatType,
                    OrderTypeId = paidOrder.orderTypeId,
                    Products = products.Items.Distinct().Select(p => new GetPromotionProduct
                    {
                        ProductId = p.ProductId,
                        ProductGroupId = p.GroupId,
                        Price = p.ProductPrice,
                        Quantity = 1,
                        Total = p.ProductPrice,
                        Vat = 0
                    }).ToList()
                };
            }

            // The card fallback takes its order id and order type from the multiple paid order.
            return new GetPromotionTransactionPost
            {
                CardId = _userService.CardId,
                ChannelId = _appConfig.ChannelId,
                SiteId = _userService.SiteId,
                Total = total,
                CardAmount = total - paidOrder.totalDiscounts,
                CardTypeId = _appConfig.CardTypeId,
                OrderId = paidOrder.orderId,
                VatTypeId = _basketService.VatType,
                OrderTypeId = paidOrder.orderTypeId,
                Products = products.Items.Distinct().Select(p => new GetPromotionProduct
                {
                    ProductId = p.ProductId,
                    ProductGroupId = p.GroupId,
                    Price = p.ProductPrice,
                    Quantity = 1,
                    Total = p.ProductPrice,
                    Vat = 0
                }).ToList()
            };
        }
    }
}
