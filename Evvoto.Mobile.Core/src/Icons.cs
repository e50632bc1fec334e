/*
 * File names of small image assets. Each value is exactly the field name plus .png, so code refers
 * to an asset by its field rather than by a literal. The set covers interface glyphs such as
 * arrows, check boxes, close, edit and menu entries, and a group of food allergen images such as
 * Celery, Eggs, Milk, Mustard and Peanuts.
 */
namespace Evvoto.Mobile.Core
{
    public static class Icons
    {
        public static string AccountIcon = "AccountIcon.png";

        public static string AccountIconAlternate = "AccountIconAlternate.png";

        public static string Add = "Add.png";

        public static string Almonds = "Almonds.png";

        public static string Arrow = "Arrow.png";

        public static string ArrowRounded = "ArrowRounded.png";

        public static string ArrowSquared = "ArrowSquared.png";

        public static string Barley = "Barley.png";

        public static string Basket = "Basket.png";

        public static string Bin = "Bin.png";

        public static string BrazilNuts = "BrazilNuts.png";

        public static string Calendar = "Calendar.png";

        public static string CalendarWithStar = "CalendarWithStar.png";

        public static string CashewNuts = "CashewNuts.png";

        public static string Celery = "Celery.png";

        public static string CheckBoxEmpty = "CheckBoxEmpty.png";

        public static string CheckBoxMarked = "CheckBoxMarked.png";

        public static string Clock = "Clock.png";

        public static string CloseOutlined = "CloseOutlined.png";

        public static string CloseSquared = "CloseSquared.png";

        public static string Conversation = "Conversation.png";

        public static string Crustaceans = "Crustaceans.png";

        public static string DishWithStars = "DishWithStars.png";

        public static string Edit = "Edit.png";

        public static string Eggs = "Eggs.png";

        public static string Empty = "Empty.png";
        
        public static string Error = "Error.png";
        
        public static string Fingerprint = "Fingerprint.png";

        public static string Fish = "Fish.png";

        public static string Food = "Food.png";
        
        public static string Gluten = "Gluten.png";
        
        public static string HandDishWithStars = "HandDishWithStars.png";

        public static string Hazelnuts = "Hazelnuts.png";

        public static string Heart = "Heart.png";

        public static string HeartFilled = "HeartFilled.png";

        public static string HeartDetailed = "HeartDetailed.png";

        public static string Help = "Help.png";

        public static string MacadamiaNuts = "MacadamiaNuts.png";

        public static string Menu = "Menu.png";

        public static string MenuSite = "MenuSite.png";

        public static string MenuHelp = "MenuHelp.png";

        public static string MenuOrders = "MenuOrders.png";

        public static string MenuPayment = "MenuPayment.png";

        public static string MenuTermsAndConditions = "MenuTermsAndConditions.png";

        public static string Milk = "Milk.png";

        public static string Molluscs = "Molluscs.png";

        public static string More = "More.png";

        public static string Mustard = "Mustard.png";

        public static string Oats = "Oats.png";

        public static string Offers = "Offers.png";

        /// <summary>
        /// Image.OnBoardingNext holds the same file name.
        /// </summary>
        public static string OnBoardingNext = "OnBoardingNext.png";

        public static string Peanuts = "Peanuts.png";

        public static string PecanNuts = "PecanNuts.png";

        public static string Pencil = "Pencil.png";

        public static string PistachioNuts = "PistachioNuts.png";

        public static string PlusRounded = "PlusRounded.png";

        public static string PushPin = "PushPin.png";

        public static string PushPinFilled = "PushPinFilled.png";

        public static string Remove = "Remove.png";


        public static string Reload = "Reload.png";

        public static string Review = "Review.png";

        public static string Rye = "Rye.png";

        public static string Sesame = "Sesame.png";

        public static string Soya = "Soya.png";

        public static string SulphurDioxide = "SulphurDioxide.png";
        
        public static string Table = "Table.png";

        public static string ThankYouForOrder = "ThankYouForOrder.png";

        public static string Tick = "Tick.png";

        /// <summary>
        /// Image.UserIcon holds the same file name, and Constants.UserIcon is this text without the
        /// extension.
        /// </summary>
        public static string UserIcon = "UserIcon.png";

        public static string UserIconFilled = "UserIconFilled.png";

        public static string Walnuts = "Walnuts.png";

        public static string WheatNuts = "WheatNuts.png";
    }
}
