/*
 * Drives the delivery checkout. It shows the order date of the basket's first product and the name
 * of the basket's delivery address, and lets the user open and close a card selector. Verify and
 * Confirm hand off to the basket service's multi-order calls. CheckMenu compares the basket
 * against the menu the site service returns for a given time. If that menu is missing or empty, or
 * any basket product is absent from it, the user gets a yes/no prompt, and a yes stores the time
 * and moves to the clear-basket page.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Evvoto.Mobile.Core.Interactions;
using Evvoto.Mobile.Core.Interfaces;
using Evvoto.Mobile.Core.Models.Api;
using I18NPortable;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Splat;

namespace Evvoto.Mobile.Core.ViewModel
{
    public class CheckoutDeliveryViewModel : BaseCheckoutViewModel
    {
        private readonly ISiteService _siteService;
        private readonly IBasketService _basketService;
        private readonly bool useHighlights;
        private readonly bool needStatus;
        [Reactive] public bool ChangingCard { get; set; }
        [Reactive] public string OrderDate { get; set; }
        [Reactive] public string DeliveryAddressName { get; set; }
        private ObservableAsPropertyHelper<bool> findingExtensions;

        [ObservableAsProperty]
        public bool Finding => findingExtensions?.Value ?? false;

        private ObservableAsPropertyHelper<bool> checkingExtensions;

        [ObservableAsProperty]
        public bool Checking => checkingExtensions?.Value ?? false;

        public ReactiveCommand<Unit, Unit> ChangeCard { get; }

        public ReactiveCommand<Unit, Unit> CloseSelector { get; }

        public CheckoutDeliveryViewModel(ISiteService siteService = null, IBasketService basketService = null)
        {
            _siteService = siteService ?? Locator.Current.GetService<ISiteService>();
            _basketService = basketService ?? Locator.Current.GetService<IBasketService>();

            // Only the first basket item's date is used. The culture is fixed to en-US, so the
            // full weekday name and full month name stay in English whatever the device culture
            // is.
            OrderDate = BasketService.Products.Items
                .FirstOrDefault()
                .OrderDate.ToString("dddd dd MMMM",
                    System.Globalization.CultureInfo.CreateSpecificCulture("en-US"));

            ChangeCard = ReactiveCommand.Create(() =>
            {
                // ChangeCard toggles the selector open or closed, while CloseSelector only ever
                // sets it closed.
                ChangingCard = !ChangingCard;
            });
            CloseSelector = ReactiveCommand.Create(() => { ChangingCard = false; });
            DeliveryAddressName = _basketService.DeliveryAddress.name;
            // Only ChangeCard is registered with CommandExceptionHandler here; CloseSelector is
            // not.
            this.CommandExceptionHandler(ChangeCard);
        }

        protected override Task Verify(PaymentType paymentType)
        {
            return BasketService.VerifyMany(paymentType);
        }

        protected override Task Confirm()
        {
            return BasketService.ConfirmMultiple(" ");
        }

        /// <summary>
        /// Returns the answer from the yes/no dialog. CheckMenu clears the basket and navigates
        /// only when this result is true.
        /// </summary>
        private async Task<bool> ConfirmClearBasket()
        {
            var timeNotAvailableInteraction = new InteractionConfiguration()
            {
                InteractionType = InteractionType.YesNoDialog,
                Title = Strings["Alert.TimeNotAvailableTitle"],
                Message = Strings["Alert.TimeNotAvailableMessage"],
                Cancel = Strings["Alert.CancelText"],
                Ok = Strings["Alert.YES"]
            };
            return await UserInteraction.Handle(timeNotAvailableInteraction);
        }

        private async Task<Unit> CheckMenu(DateTime time)
        {
            var menuCheck = await _siteService.GetChangedMenu(time);
            if (menuCheck == null || !menuCheck.Any())
            {
                if (await ConfirmClearBasket())
                    await ClearAndNavigate(time);
                return Unit.Default;
            }

            // Only the first menu returned for the time is checked; any further menus are ignored.
            var currentMenu = menuCheck.FirstOrDefault();
            if (currentMenu?.menuCategories == null || !currentMenu.menuCategories.Any())
            {
                if (await ConfirmClearBasket())
                    await ClearAndNavigate(time);
                return Unit.Default;
            }

            // A basket product counts as present only if some menu product matches both its id and
            // its name. For example, a product with the same id but a changed description counts
            // as missing and triggers the prompt.
            var productsInBasketCheck = BasketService.Products.Items
                .ToList()
                .Where(basketProduct => !currentMenu.menuCategories
                    .Any(cat => cat.menuProducts
                        .Any(pro => pro.productId == basketProduct.ProductId && pro.description == basketProduct.ProductName)))
                .ToList();

            if (productsInBasketCheck.Any())
            {
                if (await ConfirmClearBasket())
                    await ClearAndNavigate(time);
                return Unit.Default;
            }

            // Reached only when every basket product was found in the menu. The selector is closed
            // and the basket is left untouched.
            ChangingCard = false;
            return Unit.Default;
        }

        private Task ClearAndNavigate(DateTime time)
        {
            // The time is stored on the basket service before navigating to the clear-basket page.
            BasketService.SetPreferredTime(time);
            return Navigator.FromCheckoutToClearBasket();
        }

    }
}
