/*
 * Defines string constants, grouped into nested static classes named after screens and features,
 * whose dotted values serve as lookup keys. Each value is a compile-time const. Some are assembled
 * from nameof of the enclosing class and member joined by dots, so Address.NameTitle yields
 * "Address.NameTitle". Others are typed as literals whose prefix or leaf can differ from the C#
 * names. No member holds state or runs logic, and callers just read a constant. Renaming a class
 * or member changes the keys built with nameof, but renaming a literal-backed member leaves its
 * key as it was.
 */
namespace Evvoto.Mobile.Core.Locales
{
    /// <summary>
    /// Being static with only const members, nothing here is created or initialised at run time. As
    /// public consts, the values are copied into each referencing assembly when it compiles, so a
    /// changed key reaches those assemblies only after they are rebuilt.
    /// </summary>
    public static class Locales
    {
        /******* DEFAULT MESSAGES ***/
        public const string WaitingForData = nameof(WaitingForData);

        /// <summary>
        /// Spelled as a literal with a "LoadingView." prefix, so the value does not follow the
        /// member name and stays the same if the member is renamed.
        /// </summary>
        public const string Loading = "LoadingView.Loading";

        /******* ADDRESS ***/
        public static class Address
        {
            /// <summary>
            /// Each Address key joins the class name and member name with a dot. Here
            /// nameof(Address) gives "Address" and nameof(NameTitle) gives "NameTitle", so the
            /// value is "Address.NameTitle". The Title, Placeholder and Instructions triple repeats
            /// for each field below.
            /// </summary>
            public const string NameTitle = nameof(Address) + "." + nameof(NameTitle);
            public const string NamePlaceholder = nameof(Address) + "." + nameof(NamePlaceholder);
            public const string NameInstructions = nameof(Address) + "." + nameof(NameInstructions);

            /// <summary>
            /// nameof takes the identifier as written, digits included, so this evaluates to
            /// "Address.AddressLine1Title".
            /// </summary>
            public const string AddressLine1Title = nameof(Address) + "." + nameof(AddressLine1Title);
            public const string AddressLine1Placeholder = nameof(Address) + "." + nameof(AddressLine1Placeholder);
            public const string AddressLine1Instructions = nameof(Address) + "." + nameof(AddressLine1Instructions);

            public const string AddressLine2Title = nameof(Address) + "." + nameof(AddressLine2Title);
            public const string AddressLine2Placeholder = nameof(Address) + "." + nameof(AddressLine2Placeholder);
            public const string AddressLine2Instructions = nameof(Address) + "." + nameof(AddressLine2Instructions);

            public const string PostcodeTitle = nameof(Address) + "." + nameof(PostcodeTitle);
            public const string PostcodePlaceholder = nameof(Address) + "." + nameof(PostcodePlaceholder);
            public const string PostcodeInstructions = nameof(Address) + "." + nameof(PostcodeInstructions);

            public const string CityTitle = nameof(Address) + "." + nameof(CityTitle);
            public const string CityPlaceholder = nameof(Address) + "." + nameof(CityPlaceholder);
            public const string CityInstructions = nameof(Address) + "." + nameof(CityInstructions);

            public const string CountryTitle = nameof(Address) + "." + nameof(CountryTitle);
            public const string CountryPlaceholder = nameof(Address) + "." + nameof(CountryPlaceholder);
            public const string CountryInstructions = nameof(Address) + "." + nameof(CountryInstructions);

            /// <summary>
            /// Mobile and land phone get separate key triples here, unlike SignUp, which has a
            /// single Phone triple.
            /// </summary>
            public const string MobilePhoneTitle = nameof(Address) + "." + nameof(MobilePhoneTitle);
            public const string MobilePhonePlaceholder = nameof(Address) + "." + nameof(MobilePhonePlaceholder);
            public const string MobilePhoneInstructions = nameof(Address) + "." + nameof(MobilePhoneInstructions);

            public const string LandPhoneTitle = nameof(Address) + "." + nameof(LandPhoneTitle);
            public const string LandPhonePlaceholder = nameof(Address) + "." + nameof(LandPhonePlaceholder);
            public const string LandPhoneInstructions = nameof(Address) + "." + nameof(LandPhoneInstructions);

            public const string NotesTitle = nameof(Address) + "." + nameof(NotesTitle);
            public const string NotesPlaceholder = nameof(Address) + "." + nameof(NotesPlaceholder);
            public const string NotesInstructions = nameof(Address) + "." + nameof(NotesInstructions);
        }

        /******* ALERT DIALOGS EMBEDDED MESSAGES ***/
        public static class Alert
        {
            /// <summary>
            /// Alert's direct members follow the nameof pattern, giving "Alert.OkText" and
            /// "Alert.CancelText". The nested Message and Title classes use literals instead.
            /// </summary>
            public const string OkText = nameof(Alert) + "." + nameof(OkText);
            public const string CancelText = nameof(Alert) + "." + nameof(CancelText);

            /// <summary>
            /// nameof keeps the identifier's casing, so these produce "Alert.YES" and "Alert.NO" in
            /// capitals.
            /// </summary>
            public const string YES = nameof(Alert) + "." + nameof(YES);
            public const string NO = nameof(Alert) + "." + nameof(NO);

            public const string RegisterText = nameof(Alert) + "." + nameof(RegisterText);

            /// <summary>
            /// Message keys are literals prefixed "Alert." with no "Message." segment, so the
            /// nesting of this class does not appear in the values. Several append "Message" to the
            /// leaf instead, e.g. UserNotActivated is "Alert.UserNotActivatedMessage".
            /// </summary>
            public static class Message
            {
                public const string UserNotActivated = "Alert.UserNotActivatedMessage";
                /// <summary>
                /// Unlike its neighbours, this key has no "Message" suffix, so after the prefix it
                /// equals the member name.
                /// </summary>
                public const string UserNeedActivation = "Alert.UserNeedActivation";
                public const string UserActivationCodeRequested = "Alert.UserActivationCodeRequested";
                public const string UserNotFound = "Alert.UserNotFoundMessage";

                public const string ForgotPasswordSuccess = "Alert.ForgotPasswordSuccessMessage";
                /// <summary>
                /// These two already include "Message" in the member name, so the value matches the
                /// name directly rather than gaining a suffix.
                /// </summary>
                public const string ChangePasswordSuccessMessage = "Alert.ChangePasswordSuccessMessage";
                public const string ChangePasswordErrorMessage = "Alert.ChangePasswordErrorMessage";
                public const string RegisterCardFailed = "Alert.RegisterCardFailedMessage";
                public const string RegisterCardSuccess = "Alert.RegisterCardSuccessMessage";
                public const string SiteWithoutExceptionsMessage = "Alert.SiteWithoutExceptionsMessage";
                public const string SlotUnavailable = "Alert.SlotUnavailable";
                public const string UndefinedError = "Alert.UndefinedError";
                /// <summary>
                /// This key has three dotted segments, "Alert.Feedback.Message", unlike the
                /// two-segment keys around it.
                /// </summary>
                public const string Feedback = "Alert.Feedback.Message";

                public const string TopUpSuccess = "Alert.TopUpSuccess";
                public const string UserNotApprovedMessage = "Alert.UserNotApprovedMessage";
                public const string PasswordDoNotMatch = "Alert.PasswordDoNotMatch";

                public const string RemoveItemMessage = "Alert.RemoveItemMessage";
                public const string BiometricsMessage = "Alert.BiometricsMessage";

                /// <summary>
                /// Each Message key from here down has a partner in Title that differs only in
                /// ending with "Title" instead of "Message", e.g. "Alert.InvalidCredentialsMessage"
                /// and "Alert.InvalidCredentialsTitle".
                /// </summary>
                public const string InvalidCredentials = "Alert.InvalidCredentialsMessage";
                public const string TimeNotAvailable = "Alert.TimeNotAvailableMessage";
                public const string UserAlreadyExists = "Alert.UserAlreadyExistsMessage";
                public const string UserLocked = "Alert.UserLockedMessage";
                /// <summary>
                /// The member is named DateFormat but the key reads
                /// "Alert.InvalidDateFormatMessage", so a key built by hand from the member name
                /// would not match it.
                /// </summary>
                public const string DateFormat = "Alert.InvalidDateFormatMessage";
            }

            /// <summary>
            /// Title shares several member names with Message, such as UserNotFound and
            /// RegisterCardFailed, so the two classes can be read side by side. WarningTitle and
            /// BiometricsTitle have no same-named partner in Message.
            /// </summary>
            public static class Title
            {
                public const string UserNotActivated = "Alert.UserNotActivatedTitle";
                public const string UserNeedActivation = "";
                public const string UserNotFound = "Alert.UserNotFoundTitle";

                public const string ForgotPasswordSuccess = "Alert.ForgotPasswordSuccessTitle";

                public const string WarningTitle = "Alert.WarningTitle";
                public const string RegisterCardFailed = "Alert.RegisterCardFailedTitle";
                public const string RegisterCardSuccess = "Alert.RegisterCardSuccessTitle";

                public const string BiometricsTitle = "Alert.BiometricsTitle";
                public const string InvalidCredentials = "Alert.InvalidCredentialsTitle";
                public const string TimeNotAvailable = "Alert.TimeNotAvailableTitle";
                public const string UserAlreadyExists = "Alert.UserAlreadyExistsTitle";
                public const string UserLocked = "Alert.UserLockedTitle";
                public const string DateFormat = "Alert.InvalidDateFormatTitle";
            }
        }

        /******* BASKET ***/
        public static class Basket
        {
            /// <summary>
            /// nameof(Basket) yields "Basket", giving keys such as "Basket.Collection". These four
            /// constants are plain strings and are unrelated to the Checkout.Collection and
            /// Checkout.Table classes, whose keys start with "Checkout.".
            /// </summary>
            public const string Collection = nameof(Basket) + "." + nameof(Collection);
            public const string Delivery = nameof(Basket) + "." + nameof(Delivery);
            public const string Room = nameof(Basket) + "." + nameof(Room);
            public const string Table = nameof(Basket) + "." + nameof(Table);

            /// <summary>
            /// OrderSummary, PointsCollected and Total reappear in Checkout and OrderDetail. The
            /// class prefix keeps each key distinct, e.g. "Basket.Total" versus
            /// "OrderDetail.Total".
            /// </summary>
            public const string PageTitle = nameof(Basket) + "." + nameof(PageTitle);
            public const string OrderSummary = nameof(Basket) + "." + nameof(OrderSummary);
            public const string OrderNotes = nameof(Basket) + "." + nameof(OrderNotes);

            public const string PointsCollected = nameof(Basket) + "." + nameof(PointsCollected);
            public const string YouSaved = nameof(Basket) + "." + nameof(YouSaved);
            public const string Total = nameof(Basket) + "." + nameof(Total);

            public const string Calculating = nameof(Basket) + "." + nameof(Calculating);

            public const string NotesPlaceholder = nameof(Basket) + "." + nameof(NotesPlaceholder);
            public const string MinimumCostNotReached = nameof(Basket) + "." + nameof(MinimumCostNotReached);
        }

        /******* CHECKOUT ***/
        public static class Checkout
        {
            /// <summary>
            /// These sit directly under Checkout and so have two segments, e.g.
            /// "Checkout.PayWithPoints", while the nested Collection and Table keys have three.
            /// </summary>
            public const string PayWithPoints = nameof(Checkout) + "." + nameof(PayWithPoints);
            public const string PayWithBalance = nameof(Checkout) + "." + nameof(PayWithBalance);
            public const string PayWithCardEnding = nameof(Checkout) + "." + nameof(PayWithCardEnding);

            /* Collection */
            public static class Collection
            {
                /// <summary>
                /// Inside Checkout, nameof(Collection) binds to this nested class but still yields
                /// only "Collection", so the value is "Checkout.Collection.Title". nameof returns
                /// the last identifier, not a qualified name.
                /// </summary>
                public const string Title = nameof(Checkout) + "." + nameof(Collection) + "." + nameof(Title);
                public const string FoodInfo = nameof(Checkout) + "." + nameof(Collection) + "." + nameof(FoodInfo);
                public const string ChangeTime = nameof(Checkout) + "." + nameof(Collection) + "." + nameof(ChangeTime);

                public const string OrderSummary = nameof(Checkout) + "." + nameof(Collection) + "." + nameof(OrderSummary);
                public const string PointsCollected = nameof(Checkout) + "." + nameof(Collection) + "." + nameof(PointsCollected);
                /// <summary>
                /// Same leaf as Checkout.Table.Total, but the middle segment keeps the two apart:
                /// "Checkout.Collection.Total" versus "Checkout.Table.Total".
                /// </summary>
                public const string Total = nameof(Checkout) + "." + nameof(Collection) + "." + nameof(Total);

                public const string PaymentMethod = nameof(Checkout) + "." + nameof(Collection) + "." + nameof(PaymentMethod);
                public const string OtherMethod = nameof(Checkout) + "." + nameof(Collection) + "." + nameof(OtherMethod);

                public const string CostCentre = nameof(Checkout) + "." + nameof(Collection) + "." + nameof(CostCentre);

                public const string CheckingSlots = nameof(Checkout) + "." + nameof(Collection) + "." + nameof(CheckingSlots);
            }

            /* Table */
            public static class Table
            {
                /// <summary>
                /// Within this class, nameof(Table) resolves to the nested class itself and yields
                /// "Table", giving "Checkout.Table.Title".
                /// </summary>
                public const string Title = nameof(Checkout) + "." + nameof(Table) + "." + nameof(Title);
                public const string FoodInfo = nameof(Checkout) + "." + nameof(Table) + "." + nameof(FoodInfo);

                public const string TableNumber = nameof(Checkout) + "." + nameof(Table) + "." + nameof(TableNumber);
                public const string ChangeTable = nameof(Checkout) + "." + nameof(Table) + "." + nameof(ChangeTable);

                public const string OrderSummary = nameof(Checkout) + "." + nameof(Table) + "." + nameof(OrderSummary);
                public const string PointsCollected = nameof(Checkout) + "." + nameof(Table) + "." + nameof(PointsCollected);
                public const string Total = nameof(Checkout) + "." + nameof(Table) + "." + nameof(Total);

                public const string PaymentMethod = nameof(Checkout) + "." + nameof(Table) + "." + nameof(PaymentMethod);
                public const string OtherMethod = nameof(Checkout) + "." + nameof(Table) + "." + nameof(OtherMethod);
                /// <summary>
                /// TableNumberTitle and TableNumber are separate keys,
                /// "Checkout.Table.TableNumberTitle" and "Checkout.Table.TableNumber", so changing
                /// one leaves the other untouched.
                /// </summary>
                public const string TableNumberTitle = nameof(Checkout) + "." + nameof(Table) + "." + nameof(TableNumberTitle);

                public const string SetTableNumber = nameof(Checkout) + "." + nameof(Table) + "." + nameof(SetTableNumber);
            }
        }
        /// <summary>
        /// Inside Locales, the simple name DayOfWeek refers to this nested class, so code in this
        /// scope must write System.DayOfWeek to reach the framework enum. The values run from
        /// "DayOfWeek.Monday" to "DayOfWeek.Sunday".
        /// </summary>
        public static class DayOfWeek
        {
            public const string Monday = nameof(DayOfWeek) + "." + nameof(Monday);
            public const string Tuesday = nameof(DayOfWeek) + "." + nameof(Tuesday);
            public const string Wednesday = nameof(DayOfWeek) + "." + nameof(Wednesday);
            public const string Thursday = nameof(DayOfWeek) + "." + nameof(Thursday);
            public const string Friday = nameof(DayOfWeek) + "." + nameof(Friday);
            public const string Saturday = nameof(DayOfWeek) + "." + nameof(Saturday);
            public const string Sunday = nameof(DayOfWeek) + "." + nameof(Sunday);

            public const string To = nameof(DayOfWeek) + "." + nameof(To);
        }

        /******* EVOUCHER ***/
        public static class Evoucher
        {
            /* MY TICKETS */
            public static class MyTickets
            {
                /// <summary>
                /// Nesting adds a segment only because each level's nameof is written out, so this
                /// evaluates to "Evoucher.MyTickets.NoTickets".
                /// </summary>
                public const string NoTickets = nameof(Evoucher) + "." + nameof(MyTickets) + "." + nameof(NoTickets);
            }

            /* MY TRIPS */
            public static class MyTrips
            {
                /// <summary>
                /// The leaf here is the literal "PageTitle", not nameof(Title), so the key is
                /// "Evoucher.MyTrips.PageTitle" and renaming Title would not change it.
                /// </summary>
                public const string Title = nameof(Evoucher) + "." + nameof(MyTrips) + ".PageTitle";
                /// <summary>
                /// nameof(Loading) binds to this member, not to Locales.Loading, and yields
                /// "Loading". The key is therefore "Evoucher.MyTrips.Loading", a different string
                /// from the outer "LoadingView.Loading".
                /// </summary>
                public const string Loading = nameof(Evoucher) + "." + nameof(MyTrips) + "." + nameof(Loading);
                public const string NoTrips = nameof(Evoucher) + "." + nameof(MyTrips) + "." + nameof(NoTrips);
            }

            /* PAID */
            public static class Paid
            {
                /// <summary>
                /// Shares its leaf with PaidOrder.PaymentProcessed, but the values differ:
                /// "Evoucher.Paid.PaymentProcessed" versus "PaidOrder.PaymentProcessed".
                /// </summary>
                public const string PaymentProcessed = nameof(Evoucher) + "." + nameof(Paid) + "." + nameof(PaymentProcessed);
            }
        }

        /******* USER FORGOT PASSWORD ***/
        public static class ForgotPassword
        {
            /// <summary>
            /// The prefix is the literal "UserForgot." rather than nameof(ForgotPassword), so this
            /// is "UserForgot.Title". Renaming the class leaves each of its five keys unchanged.
            /// </summary>
            public const string Title = "UserForgot." + nameof(Title);
            public const string Instructions = "UserForgot." + nameof(Instructions);

            public const string EmailTitle = "UserForgot." + nameof(EmailTitle);
            public const string EmailPlaceholder = "UserForgot." + nameof(EmailPlaceholder);

            public const string Send = "UserForgot." + nameof(Send);
        }
        /******* HOME ***/
        public static class Home
        {
            /// <summary>
            /// Tabs are numbered by word, giving "Home.TabOne" through "Home.TabFive", five keys in
            /// all.
            /// </summary>
            public const string TabOne = nameof(Home) + "." + nameof(TabOne);
            public const string TabTwo = nameof(Home) + "." + nameof(TabTwo);
            public const string TabThree = nameof(Home) + "." + nameof(TabThree);
            public const string TabFour = nameof(Home) + "." + nameof(TabFour);
            public const string TabFive = nameof(Home) + "." + nameof(TabFive);
        }

        public static class Load
        {
            /// <summary>
            /// Holds the same literal as the top-level Loading, so Locales.Loading and
            /// Locales.Load.Loading produce one identical key.
            /// </summary>
            public const string Loading = "LoadingView.Loading";
        }

        /******* LOGIN ***/
        public static class Login
        {
            /// <summary>
            /// Login keys use the literal "LoginView." prefix and often a different leaf. For
            /// example, Email is "LoginView.EmailPlaceholder" and Password is
            /// "LoginView.PasswordPlaceholder".
            /// </summary>
            public const string Email = "LoginView.EmailPlaceholder";
            public const string Password = "LoginView.PasswordPlaceholder";
            public const string SignUp = "LoginView.SignUp";
            public const string Forgot = "LoginView.Forgot";

            /// <summary>
            /// The member is LoginText but the key is "LoginView.Login".
            /// </summary>
            public const string LoginText = "LoginView.Login";
            public const string UseBiometric = "LoginView.UseBiometric";

            public const string CancelAndroid = "LoginView.CancelAndroid";
        }

        /******* LOGIN OR SIGN UP ***/
        public static class LoginOrSign
        {
            /// <summary>
            /// Keys here start with "LoginOrSignUpView.". This SignUp is a constant distinct from
            /// the Locales.SignUp class, and inside this class the simple name SignUp means the
            /// constant.
            /// </summary>
            public const string SignUp = "LoginOrSignUpView.SignUp";
            public const string Or = "LoginOrSignUpView.Or";
            public const string LogIn = "LoginOrSignUpView.LogIn";
        }

        /******* LOYALTY USER BARCODE ***/
        public static class LoyaltyUserBarcode
        {
            /// <summary>
            /// nameof(LoyaltyUserBarcode) gives the full class name, so this is
            /// "LoyaltyUserBarcode.Title", and Swipe and Scan below become
            /// "LoyaltyUserBarcode.Swipe" and "LoyaltyUserBarcode.Scan".
            /// </summary>
            public const string Title = nameof(LoyaltyUserBarcode) + "." + nameof(Title);
            public const string Done = nameof(LoyaltyUserBarcode) + "." + nameof(Done);

            public const string Swipe = nameof(LoyaltyUserBarcode) + "." + nameof(Swipe);
            public const string Scan = nameof(LoyaltyUserBarcode) + "." + nameof(Scan);
        }
        /******* MEMBER CARD ***/
        public static class MemberCard
        {
            public const string Title = nameof(MemberCard) + "." + nameof(Title);
            public const string Subtitle = nameof(MemberCard) + "." + nameof(Subtitle);
        }
        /******* OFFERS ***/
        public static class Offers
        {
            public const string ClaimFreeItem = nameof(Offers) + "." + nameof(ClaimFreeItem);
            public const string OfferTitle = nameof(Offers) + "." + nameof(OfferTitle);
            public const string ItemsToGo = nameof(Offers) + "." + nameof(ItemsToGo);
            public const string NoOffers = nameof(Offers) + "." + nameof(NoOffers);
        }
        /******* ON BOARDING ***/
        public static class OnBoarding
        {
            /// <summary>
            /// Onboarding steps are keyed by ordinal word, "OnBoarding.One" to "OnBoarding.Three",
            /// with "OnBoarding.Skip" alongside. nameof keeps the capital B.
            /// </summary>
            public const string One = nameof(OnBoarding) + "." + nameof(One);
            public const string Two = nameof(OnBoarding) + "." + nameof(Two);
            public const string Three = nameof(OnBoarding) + "." + nameof(Three);
            public const string Skip = nameof(OnBoarding) + "." + nameof(Skip);
        }

        /******* ORDER DETAIL ***/
        public static class OrderDetail
        {
            /// <summary>
            /// OrderDetail keys follow the class.member pattern, e.g. "OrderDetail.PickupDetails".
            /// Today here is "OrderDetail.Today", separate from YourOrders.Today, which is
            /// "YourOrdersView.Today".
            /// </summary>
            public const string Title = nameof(OrderDetail) + "." + nameof(Title);
            public const string OrderSummary = nameof(OrderDetail) + "." + nameof(OrderSummary);

            public const string PickupDetails = nameof(OrderDetail) + "." + nameof(PickupDetails);

            public const string PointsCollected = nameof(OrderDetail) + "." + nameof(PointsCollected);
            public const string Total = nameof(OrderDetail) + "." + nameof(Total);

            public const string OrderNumber = nameof(OrderDetail) + "." + nameof(OrderNumber);
            public const string Today = nameof(OrderDetail) + "." + nameof(Today);

            public const string OrderTypeInfo = nameof(OrderDetail) + "." + nameof(OrderTypeInfo);

            public const string PriceAdjustment = nameof(OrderDetail) + "." + nameof(PriceAdjustment);
        }
        /******* OUR MENU***/
        public static class OurMenu
        {
            /// <summary>
            /// Title and MyOrders combine nameof(OurMenu) with a literal leaf, giving
            /// "OurMenu.OurMenuTitle" and "OurMenu.OurMenuMyOrders", so the class name appears
            /// twice in each value.
            /// </summary>
            public const string Title = nameof(OurMenu) + ".OurMenuTitle";
            public const string MyOrders = nameof(OurMenu) + ".OurMenuMyOrders";
            /// <summary>
            /// From here on the leaf comes from nameof again, e.g. "OurMenu.ViewBasket".
            /// </summary>
            public const string ViewBasket = nameof(OurMenu) + "." + nameof(ViewBasket);
            public const string View = nameof(OurMenu) + "." + nameof(View);

            public const string NoProducts = nameof(OurMenu) + "." + nameof(NoProducts);

            public const string StoreClosed = nameof(OurMenu) + "." + nameof(StoreClosed);
            public const string OpeningTimes = nameof(OurMenu) + "." + nameof(OpeningTimes);

            public const string MenuCategoryAvailability = nameof(OurMenu) + "." + nameof(MenuCategoryAvailability);

            public const string OrderType = nameof(OurMenu) + "." + nameof(OrderType);
            public const string CollectionType = nameof(OurMenu) + "." + nameof(CollectionType);
        }

        /******* PAID ORDER ***/
        public static class PaidOrder
        {
            /// <summary>
            /// PaidOrder keys take the form "PaidOrder.ThankYou". Registered.ThankYou is a
            /// different key, "UserRegistered.ThankYou".
            /// </summary>
            public const string ThankYou = nameof(PaidOrder) + "." + nameof(ThankYou);
            public const string PaymentProcessed = nameof(PaidOrder) + "." + nameof(PaymentProcessed);
            public const string TotalPaid = nameof(PaidOrder) + "." + nameof(TotalPaid);
            public const string MyOrder = nameof(PaidOrder) + "." + nameof(MyOrder);
        }
        /******* PRODUCT DETAIL ***/
        public static class ProductDetail
        {
            /// <summary>
            /// Keys such as "ProductDetail.MinimumOne" and "ProductDetail.Maximum" are names only.
            /// No quantity limits are stored in this class.
            /// </summary>
            public const string Required = nameof(ProductDetail) + "." + nameof(Required);
            public const string RequiredQuantity = nameof(ProductDetail) + "." + nameof(RequiredQuantity);
            public const string MinimumOne = nameof(ProductDetail) + "." + nameof(MinimumOne);
            public const string Maximum = nameof(ProductDetail) + "." + nameof(Maximum);

            public const string AddToBasket = nameof(ProductDetail) + "." + nameof(AddToBasket);
            public const string QuantityTitle = nameof(ProductDetail) + "." + nameof(QuantityTitle);

            public const string BasketFull = nameof(ProductDetail) + "." + nameof(BasketFull);
        }

        /******* REGISTERED  ***/
        public static class Registered
        {
            /// <summary>
            /// The literal prefix "UserRegistered." replaces the class name, so LogIn here is
            /// "UserRegistered.LogIn", distinct from LoginOrSign.LogIn.
            /// </summary>
            public const string ThankYou = "UserRegistered." + nameof(ThankYou);
            public const string EmailConfirmation = "UserRegistered." + nameof(EmailConfirmation);
            public const string LogIn = "UserRegistered." + nameof(LogIn);
        }

        /******* USER SIGN UP ***/
        public static class SignUp
        {
            /// <summary>
            /// Each SignUp key is the literal prefix "UserSignUp." followed by nameof of the
            /// member, e.g. "UserSignUp.Title". Renaming a member changes its key, but renaming the
            /// class does not.
            /// </summary>
            public const string Title = "UserSignUp." + nameof(Title);

            /// <summary>
            /// Most fields below repeat the Title, Placeholder and Instructions triple seen in
            /// Address. The address triples here are still separate keys:
            /// "UserSignUp.AddressLine1Title" versus "Address.AddressLine1Title".
            /// </summary>
            public const string FirstNameTitle = "UserSignUp." + nameof(FirstNameTitle);
            public const string FirstNamePlaceholder = "UserSignUp." + nameof(FirstNamePlaceholder);
            public const string FirstNameInstructions = "UserSignUp." + nameof(FirstNameInstructions);

            public const string SurnameTitle = "UserSignUp." + nameof(SurnameTitle);
            public const string SurnamePlaceholder = "UserSignUp." + nameof(SurnamePlaceholder);
            public const string SurnameInstructions = "UserSignUp." + nameof(SurnameInstructions);

            public const string AddressLine1Title = "UserSignUp." + nameof(AddressLine1Title);
            public const string AddressLine1Placeholder = "UserSignUp." + nameof(AddressLine1Placeholder);
            public const string AddressLine1Instructions = "UserSignUp." + nameof(AddressLine1Instructions);

            public const string AddressLine2Title = "UserSignUp." + nameof(AddressLine2Title);
            public const string AddressLine2Placeholder = "UserSignUp." + nameof(AddressLine2Placeholder);
            public const string AddressLine2Instructions = "UserSignUp." + nameof(AddressLine2Instructions);

            public const string PostcodeTitle = "UserSignUp." + nameof(PostcodeTitle);
            public const string PostcodePlaceholder = "UserSignUp." + nameof(PostcodePlaceholder);
            public const string PostcodeInstructions = "UserSignUp." + nameof(PostcodeInstructions);

            public const string GenderTitle = "UserSignUp." + nameof(GenderTitle);
            public const string GenderPlaceholder = "UserSignUp." + nameof(GenderPlaceholder);
            public const string GenderInstructions = "UserSignUp." + nameof(GenderInstructions);

            public const string CityTitle = "UserSignUp." + nameof(CityTitle);
            public const string CityPlaceholder = "UserSignUp." + nameof(CityPlaceholder);
            public const string CityInstructions = "UserSignUp." + nameof(CityInstructions);

            public const string PhoneTitle = "UserSignUp." + nameof(PhoneTitle);
            public const string PhonePlaceholder = "UserSignUp." + nameof(PhonePlaceholder);
            public const string PhoneInstructions = "UserSignUp." + nameof(PhoneInstructions);

            public const string EmailTitle = "UserSignUp." + nameof(EmailTitle);
            public const string EmailPlaceholder = "UserSignUp." + nameof(EmailPlaceholder);
            public const string EmailInstructions = "UserSignUp." + nameof(EmailInstructions);

            public const string PasswordTitle = "UserSignUp." + nameof(PasswordTitle);
            public const string PasswordPlaceholder = "UserSignUp." + nameof(PasswordPlaceholder);
            public const string PasswordInstructions = "UserSignUp." + nameof(PasswordInstructions);

            public const string ConfirmPasswordTitle = "UserSignUp." + nameof(ConfirmPasswordTitle);
            public const string ConfirmPasswordPlaceholder = "UserSignUp." + nameof(ConfirmPasswordPlaceholder);
            public const string ConfirmPasswordInstructions = "UserSignUp." + nameof(ConfirmPasswordInstructions);

            /// <summary>
            /// DateOfBirth breaks the triple: its third key is "UserSignUp.DateOfBirthConfidential"
            /// rather than an Instructions key.
            /// </summary>
            public const string DateOfBirthTitle = "UserSignUp." + nameof(DateOfBirthTitle);
            public const string DateOfBirthPlaceholder = "UserSignUp." + nameof(DateOfBirthPlaceholder);
            public const string DateOfBirthConfidential = "UserSignUp." + nameof(DateOfBirthConfidential);

            /// <summary>
            /// The terms wording is split across TermsAndConditions, TermsAndConditionsLink,
            /// TermsAndConditionsAnd and TermsAndConditionsPolicyLink. Each is a plain key such as
            /// "UserSignUp.TermsAndConditionsAnd", and nothing here joins them together.
            /// </summary>
            public const string CheckEmailUpdates = "UserSignUp." + nameof(CheckEmailUpdates);
            public const string CheckTermsAndCond = "UserSignUp." + nameof(CheckTermsAndCond);
            public const string TermsAndConditions = "UserSignUp." + nameof(TermsAndConditions);
            public const string TermsAndConditionsLink = "UserSignUp." + nameof(TermsAndConditionsLink);
            public const string TermsAndConditionsAnd = "UserSignUp." + nameof(TermsAndConditionsAnd);
            public const string TermsAndConditionsPolicyLink = "UserSignUp." + nameof(TermsAndConditionsPolicyLink);

            public const string Register = "UserSignUp." + nameof(Register);
        }

        /******* START ***/
        public static class Start
        {
            /// <summary>
            /// Start keys use the literal "StartView." prefix. Click maps to
            /// "StartView.ClickToStart", not to a key ending in "Click".
            /// </summary>
            public const string Click = "StartView.ClickToStart";
            public const string ForceUpdateMessage = "StartView.ForceUpdateMessage";
            public const string ForceUpdateButtonText = "StartView.ForceUpdateButtonText";
            /// <summary>
            /// The iOS and Android force-update texts are separate keys, "StartView.ForceUpdateIos"
            /// and "StartView.ForceUpdateAndroid". Choosing between them is left to whoever reads
            /// these constants.
            /// </summary>
            public const string ForceUpdateIos = "StartView.ForceUpdateIos";
            public const string ForceUpdateAndroid = "StartView.ForceUpdateAndroid";
        }

        /******* TRANSACTION HISTORY ***/
        public static class TransactionHistory
        {
            /// <summary>
            /// Period options are named keys, "TransactionHistory.OneMonth",
            /// "TransactionHistory.ThreeMonths" and "TransactionHistory.OneYear". No durations are
            /// stored with them.
            /// </summary>
            public const string Title = nameof(TransactionHistory) + "." + nameof(Title);
            public const string OneMonth = nameof(TransactionHistory) + "." + nameof(OneMonth);
            public const string ThreeMonths = nameof(TransactionHistory) + "." + nameof(ThreeMonths);
            public const string OneYear = nameof(TransactionHistory) + "." + nameof(OneYear);
            public const string ViewMore = nameof(TransactionHistory) + "." + nameof(ViewMore);
            public const string ViewLess = nameof(TransactionHistory) + "." + nameof(ViewLess);
            public const string NoTransactions = nameof(TransactionHistory) + "." + nameof(NoTransactions);
        }

        /******* USER ***/
        public static class User
        {
            /// <summary>
            /// User keys use the literal prefix "UserView.". The nested classes below use their own
            /// prefixes such as "UserBalance." rather than "User." plus the nested name.
            /// </summary>
            public const string Hey = "UserView.Hey";
            public const string YourOrders = "UserView.YourOrders";
            /// <summary>
            /// Inside User this constant shadows the top-level TransactionHistory class, so code in
            /// this scope must write Locales.TransactionHistory to reach that class. The value here
            /// is "UserView.TransactionHistory".
            /// </summary>
            public const string TransactionHistory = "UserView.TransactionHistory";
            public const string Payment = "UserView.Payment";
            public const string Profile = "UserView.Profile";
            public const string Help = "UserView.Help";
            public const string Faq = "UserView.Faq";
            public const string TermAndConditions = "UserView.TermAndConditions";
            public const string SignOut = "UserView.SignOut";

            /******* ADD ADDRESS ***/
            public static class AddAddress
            {
                /// <summary>
                /// Though nested in User, this key is "UserAddAddress.Title", so moving or renaming
                /// the class would not change its values.
                /// </summary>
                public const string Title = "UserAddAddress." + nameof(Title);
                public const string ConfirmAddAddress = "UserAddAddress." + nameof(ConfirmAddAddress);
            }

            /******* USER BALANCE ***/
            public static class Balance
            {
                /// <summary>
                /// Yields "UserBalance.YourPoints". Points and SecondaryPoints are separate keys,
                /// "UserBalance.Points" and "UserBalance.SecondaryPoints".
                /// </summary>
                public const string YourPoints = "UserBalance." + nameof(YourPoints);
                public const string Points = "UserBalance." + nameof(Points);
                public const string YourBalance = "UserBalance." + nameof(YourBalance);
                public const string TopUp = "UserBalance." + nameof(TopUp);
                public const string SecondaryPoints = "UserBalance." + nameof(SecondaryPoints);
            }

            /******* CHANGE ADDRESS ***/
            public static class ChangeAddress
            {
                /// <summary>
                /// ChangeAddress keys are "UserChangeAddress." plus the member name. They differ
                /// from Details.ChangeAddress, whose value is "UserDetails.ChangeAddress".
                /// </summary>
                public const string Title = "UserChangeAddress." + nameof(Title);
                public const string AddressLine1 = "UserChangeAddress." + nameof(AddressLine1);
                public const string AddressLine2 = "UserChangeAddress." + nameof(AddressLine2);
                public const string Postcode = "UserChangeAddress." + nameof(Postcode);
                public const string ConfirmAddress = "UserChangeAddress." + nameof(ConfirmAddress);
            }

            /******* CHANGE PASSWORD ***/
            public static class ChangePassword
            {
                /// <summary>
                /// Yields "UserChangePassword.Title". Details.ChangePassword is a separate key,
                /// "UserDetails.ChangePassword".
                /// </summary>
                public const string Title = "UserChangePassword." + nameof(Title);
                public const string OldPassword = "UserChangePassword." + nameof(OldPassword);
                public const string NewPassword = "UserChangePassword." + nameof(NewPassword);
                public const string ConfirmPassword = "UserChangePassword." + nameof(ConfirmPassword);
                public const string Change = "UserChangePassword." + nameof(Change);
            }

            /******* USER DETAIL ***/
            public static class Details
            {
                public const string Title = "UserDetails." + nameof(Title);
                public const string Edit = "UserDetails." + nameof(Edit);
                public const string FirstName = "UserDetails." + nameof(FirstName);
                public const string LastName = "UserDetails." + nameof(LastName);
                public const string Email = "UserDetails." + nameof(Email);
                public const string DateOfBirth = "UserDetails." + nameof(DateOfBirth);
                /// <summary>
                /// Within Details, nameof(ChangePassword) binds to this constant rather than the
                /// sibling User.ChangePassword class. It still yields "ChangePassword", so the
                /// value is "UserDetails.ChangePassword", and the same holds for ChangeAddress
                /// below.
                /// </summary>
                public const string ChangePassword = "UserDetails." + nameof(ChangePassword);
                public const string ChangeAddress = "UserDetails." + nameof(ChangeAddress);
                public const string Done = "UserDetails." + nameof(Done);

                public const string Phone = "UserDetails." + nameof(Phone);
                public const string PhonePlaceholder = "UserDetails." + nameof(PhonePlaceholder);
                public const string AllowPhone = "UserDetails." + nameof(AllowPhone);
                public const string AllowEmail = "UserDetails." + nameof(AllowEmail);

                /// <summary>
                /// The delete-account wording is split into text and link keys, e.g.
                /// "UserDetails.DeleteAccountChangePasswordText" and
                /// "UserDetails.DeleteAccountChangePasswordLink", plus a confirmation title and
                /// text.
                /// </summary>
                public const string DeleteAccountChangePreferencesText = "UserDetails." + nameof(DeleteAccountChangePreferencesText);
                public const string DeleteAccountChangePreferencesLink = "UserDetails." + nameof(DeleteAccountChangePreferencesLink);
                public const string DeleteAccountTurnOffNotificationsText = "UserDetails." + nameof(DeleteAccountTurnOffNotificationsText);
                public const string DeleteAccountChangePasswordText = "UserDetails." + nameof(DeleteAccountChangePasswordText);
                public const string DeleteAccountChangePasswordLink = "UserDetails." + nameof(DeleteAccountChangePasswordLink);
                public const string DeleteAccountConfirmationText = "UserDetails." + nameof(DeleteAccountConfirmationText);
                public const string DeleteAccountConfirmationTitle = "UserDetails." + nameof(DeleteAccountConfirmationTitle);
            }

            /******* NAV ***/
            public static class Navigation
            {
                /// <summary>
                /// This key has three segments, "UserView.Navigationbar.Title", and its middle
                /// segment does not match the class name Navigation.
                /// </summary>
                public const string Title = "UserView.Navigationbar." + nameof(Title);
            }

            /******* UPDATE ADDRESS ***/
            public static class UpdateAddress
            {
                public const string Title = "UserUpdateAddress." + nameof(Title);
                public const string ConfirmUpdateAddress = "UserUpdateAddress." + nameof(ConfirmUpdateAddress);
            }
        }

        /******* USER PAYMENTS ***/
        public static class UserPayments
        {
            /// <summary>
            /// Gives "UserPayments.Title" and, below, "UserPayments.AddPayment".
            /// </summary>
            public const string Title = nameof(UserPayments) + "." + nameof(Title);
            public const string AddPayment = nameof(UserPayments) + "." + nameof(AddPayment);
        }

        /******* USER TOP UP ***/
        public static class UserTopUp
        {
            public const string Title = nameof(UserTopUp) + "." + nameof(Title);
            public const string HowMuch = nameof(UserTopUp) + "." + nameof(HowMuch);
            /// <summary>
            /// "UserTopUp.YourBalance" and User.Balance.YourBalance, which is
            /// "UserBalance.YourBalance", are distinct keys. The same split holds for TopUp.
            /// </summary>
            public const string YourBalance = nameof(UserTopUp) + "." + nameof(YourBalance);
            public const string TopUpWith = nameof(UserTopUp) + "." + nameof(TopUpWith);
            public const string Change = nameof(UserTopUp) + "." + nameof(Change);
            public const string Add = nameof(UserTopUp) + "." + nameof(Add);
            public const string TopUp = nameof(UserTopUp) + "." + nameof(TopUp);
        }

        public static class Web
        {
            /// <summary>
            /// Web.Title is unrelated to Alert.Title. Its keys have three segments, while
            /// Alert.Title keys have two.
            /// </summary>
            public static class Title
            {
                /// <summary>
                /// nameof(Title.TermAndConditions) returns only the last identifier,
                /// "TermAndConditions", so the value is "Web.Title.TermAndConditions". The
                /// qualification only selects the member and adds no text.
                /// </summary>
                public const string TermAndConditions = nameof(Web) + "." + nameof(Title) + "." + nameof(Title.TermAndConditions);
                public const string Privacy = nameof(Web) + "." + nameof(Title) + "." + nameof(Title.Privacy);
                public const string Help = nameof(Web) + "." + nameof(Title) + "." + nameof(Title.Help);

            }
        }

        /******* YOUR ORDERS ***/
        public static class YourOrders
        {
            /// <summary>
            /// YourOrders uses the literal prefix "YourOrdersView.", e.g.
            /// "YourOrdersView.NoOrdersTitle", so renaming the class leaves its keys unchanged.
            /// </summary>
            public const string Title = "YourOrdersView." + nameof(Title);
            public const string Today = "YourOrdersView." + nameof(Today);
            public const string Previous = "YourOrdersView." + nameof(Previous);
            public const string NoOrdersTitle = "YourOrdersView." + nameof(NoOrdersTitle);
            public const string NoOrdersHowTo = "YourOrdersView." + nameof(NoOrdersHowTo);
            public const string StartOrdering = "YourOrdersView." + nameof(StartOrdering);
        }
    }
}
