/*
 * Builds the collection-checkout page in code: a header row, then a scrolling summary of date,
 * time, site, ordered items, points, total and payment buttons. Overlays for slot checking, slot
 * selection and loading share the same grid. Fields keep controls so BindControls can bind them on
 * activation.
 */
using Evvoto.Mobile.Core;
using Evvoto.Mobile.Core.ViewModel;
using Evvoto.Mobile.Core.XamarinForms.Behaviors;
using Evvoto.Mobile.Core.XamarinForms.Controls;
using Evvoto.Mobile.Core.XamarinForms.Views;
using ReactiveUI;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using IconControl = Evvoto.Mobile.Core.XamarinForms.Controls.Icon;

namespace RENBEMEX.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CheckoutCollection : BaseView<CheckoutCollectionViewModel>
    {
        private Label PageTitle;
        private TapGestureRecognizer TapBack;
        private Label FoodInfo;
        private Label Today;
        private Label SelectedTime;
        private TapGestureRecognizer TapChange;
        private Label ChangeTime;
        private Label SiteName;
        private Label OrderingTime;
        private Label OrderSummary;
        private Label PointsCollected;
        private Label Points;
        private Label Total;
        private Label TotalPrice;
        private Label PaymentMethod;
        private Button PayWithDefault;
        private Button PayWithPoints;
        private Button OtherMethod;
        private Grid FirstSlotFinder;
        private Label CheckingSlots;
        private Grid SlotSelector;
        private TapGestureRecognizer TapCloseSelector;
        private LoaderControl Loader;

        public CheckoutCollection()
        {
            // Runs first so every field is assigned before activation binds them.
            InitializeComponent();
            this.WhenActivated(BindControls);
        }

        /// <summary>
        /// A missing key throws KeyNotFoundException naming it, so a mistyped resource fails during
        /// construction.
        /// </summary>
        private static object FromResources(string key) => Application.Current.Resources.TryGetValue(key, out var found) ? found : throw new System.Collections.Generic.KeyNotFoundException(key);

        /// <summary>
        /// Later children of layoutGrid draw above earlier ones, so the Loader covers everything.
        /// </summary>
        private void InitializeComponent()
        {
            var layoutGrid = new Grid();
            layoutGrid.RowDefinitions.Add(new RowDefinition { Height = 64 });
            layoutGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            // Header
            var backIcon = new IconControl
            {
                Margin = new Thickness(8, 0),
                VerticalOptions = LayoutOptions.Center
            };
            backIcon.SetValue(IconControl.SizeProperty, 32d);
            backIcon.SetValue(IconControl.SourceProperty, Icons.ArrowRounded);
            backIcon.SetValue(IconControl.ColorProperty, FromResources("Black"));
            layoutGrid.Children.Add(backIcon);

            PageTitle = new Label
            {
                Padding = new Thickness(48, 0, 0, 0),
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                VerticalTextAlignment = TextAlignment.Center
            };
            Grid.SetRow(PageTitle, 0);
            PageTitle.SetValue(Label.FontFamilyProperty, FromResources("Medium"));
            PageTitle.SetValue(Label.TextColorProperty, FromResources("Black"));
            layoutGrid.Children.Add(PageTitle);

            TapBack = new TapGestureRecognizer();
            var backArea = new Grid
            {
                HorizontalOptions = LayoutOptions.Start,
                WidthRequest = 64
            };
            Grid.SetRow(backArea, 0);
            backArea.GestureRecognizers.Add(TapBack);
            layoutGrid.Children.Add(backArea);

            // Page content
            var scroll = new ScrollView();
            Grid.SetRow(scroll, 1);
            var content = new StackLayout();

            FoodInfo = new Label
            {
                Padding = new Thickness(48, 24),
                CharacterSpacing = -0.25,
                FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
                HorizontalTextAlignment = TextAlignment.Center
            };
            FoodInfo.SetValue(VisualElement.BackgroundColorProperty, FromResources("GrayEA"));
            FoodInfo.SetValue(Label.FontFamilyProperty, FromResources("Regular"));
            FoodInfo.SetValue(Label.TextColorProperty, FromResources("Black"));
            content.Children.Add(FoodInfo);

            var detailsGrid = new Grid
            {
                Padding = new Thickness(22, 18),
                BackgroundColor = Color.White,
                ColumnSpacing = 22,
                RowSpacing = 0
            };
            detailsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = 35 });
            detailsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            detailsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(10, GridUnitType.Star) });
            detailsGrid.RowDefinitions.Add(new RowDefinition { Height = 35 });
            detailsGrid.RowDefinitions.Add(new RowDefinition { Height = 60 });
            detailsGrid.RowDefinitions.Add(new RowDefinition { Height = 6 });
            detailsGrid.RowDefinitions.Add(new RowDefinition { Height = 35 });
            detailsGrid.RowDefinitions.Add(new RowDefinition());

            var calendarIcon = new IconControl();
            calendarIcon.SetValue(IconControl.SourceProperty, Icons.Calendar);
            calendarIcon.SetValue(IconControl.ColorProperty, FromResources("Black"));
            detailsGrid.Children.Add(calendarIcon);

            Today = new Label
            {
                FontSize = 16,
                VerticalTextAlignment = TextAlignment.Center
            };
            Grid.SetRow(Today, 0);
            Grid.SetColumn(Today, 1);
            Today.SetValue(Label.TextColorProperty, FromResources("Black"));
            detailsGrid.Children.Add(Today);

            var timeGrid = new Grid();
            Grid.SetRow(timeGrid, 1);
            Grid.SetColumnSpan(timeGrid, 3);
            timeGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = 35 });
            timeGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            timeGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            var clockIcon = new IconControl { VerticalOptions = LayoutOptions.Center };
            clockIcon.SetValue(IconControl.SourceProperty, Icons.Clock);
            clockIcon.SetValue(IconControl.ColorProperty, FromResources("Black"));
            timeGrid.Children.Add(clockIcon);

            SelectedTime = new Label
            {
                Margin = new Thickness(17),
                FontSize = 16,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center
            };
            Grid.SetColumn(SelectedTime, 1);
            SelectedTime.SetValue(Label.TextColorProperty, FromResources("Black"));
            timeGrid.Children.Add(SelectedTime);

            TapChange = new TapGestureRecognizer();
            ChangeTime = new Label
            {
                FontSize = 14,
                HorizontalOptions = LayoutOptions.End,
                HorizontalTextAlignment = TextAlignment.End,
                VerticalTextAlignment = TextAlignment.Center
            };
            Grid.SetColumn(ChangeTime, 2);
            ChangeTime.SetValue(Label.TextColorProperty, FromResources("Black"));
            ChangeTime.GestureRecognizers.Add(TapChange);
            timeGrid.Children.Add(ChangeTime);
            detailsGrid.Children.Add(timeGrid);

            var siteIcon = new IconControl();
            Grid.SetRow(siteIcon, 3);
            Grid.SetColumn(siteIcon, 0);
            siteIcon.SetValue(IconControl.SourceProperty, Icons.PushPin);
            siteIcon.SetValue(IconControl.ColorProperty, FromResources("Black"));
            detailsGrid.Children.Add(siteIcon);

            SiteName = new Label
            {
                FontSize = 16,
                VerticalTextAlignment = TextAlignment.Center
            };
            Grid.SetRow(SiteName, 3);
            Grid.SetColumn(SiteName, 1);
            SiteName.SetValue(Label.TextColorProperty, FromResources("Black"));
            detailsGrid.Children.Add(SiteName);

            OrderingTime = new Label
            {
                FontSize = 14,
                VerticalTextAlignment = TextAlignment.Center
            };
            Grid.SetRow(OrderingTime, 4);
            Grid.SetColumn(OrderingTime, 1);
            OrderingTime.SetValue(Label.TextColorProperty, FromResources("Gray7D"));
            detailsGrid.Children.Add(OrderingTime);
            content.Children.Add(detailsGrid);

            OrderSummary = new Label
            {
                Padding = new Thickness(16, 0, 0, 0),
                FontSize = 16,
                HeightRequest = 48,
                VerticalTextAlignment = TextAlignment.Center
            };
            OrderSummary.SetValue(VisualElement.BackgroundColorProperty, FromResources("GrayEA"));
            OrderSummary.SetValue(Label.TextColorProperty, FromResources("Gray4A"));
            content.Children.Add(OrderSummary);

            // Ordered items
            var itemsLayout = new StackLayout { BackgroundColor = Color.White };
            itemsLayout.SetBinding(BindableLayout.ItemsSourceProperty, "Items");
            BindableLayout.SetItemTemplate(itemsLayout, CreateBasketProductTemplate());
            content.Children.Add(itemsLayout);

            // Points
            var pointsLayout = new StackLayout
            {
                BackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0
            };
            var pointsGrid = new Grid
            {
                Padding = new Thickness(15),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            pointsGrid.ColumnDefinitions.Add(new ColumnDefinition());
            pointsGrid.ColumnDefinitions.Add(new ColumnDefinition());

            PointsCollected = new Label
            {
                HorizontalTextAlignment = TextAlignment.Start,
                TextColor = Color.FromHex("#555555"),
                VerticalTextAlignment = TextAlignment.Center
            };
            pointsGrid.Children.Add(PointsCollected);

            Points = new Label
            {
                HorizontalOptions = LayoutOptions.End,
                HorizontalTextAlignment = TextAlignment.End,
                TextColor = Color.FromHex("#555555"),
                VerticalTextAlignment = TextAlignment.Center
            };
            Grid.SetColumn(Points, 1);
            pointsGrid.Children.Add(Points);
            pointsLayout.Children.Add(pointsGrid);

            pointsLayout.Children.Add(new BoxView
            {
                BackgroundColor = Color.FromHex("#D8D8D8"),
                HeightRequest = 1
            });
            content.Children.Add(pointsLayout);

            // Total
            var totalLayout = new StackLayout
            {
                BackgroundColor = Color.White,
                HeightRequest = 89,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0
            };
            var totalGrid = new Grid
            {
                Padding = new Thickness(15),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            totalGrid.ColumnDefinitions.Add(new ColumnDefinition());
            totalGrid.ColumnDefinitions.Add(new ColumnDefinition());

            Total = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                HorizontalTextAlignment = TextAlignment.Start,
                TextColor = Color.Black,
                VerticalTextAlignment = TextAlignment.Center
            };
            totalGrid.Children.Add(Total);

            TotalPrice = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                HorizontalOptions = LayoutOptions.End,
                HorizontalTextAlignment = TextAlignment.End,
                TextColor = Color.Black,
                VerticalTextAlignment = TextAlignment.Center
            };
            Grid.SetColumn(TotalPrice, 1);
            totalGrid.Children.Add(TotalPrice);
            totalLayout.Children.Add(totalGrid);
            content.Children.Add(totalLayout);

            PaymentMethod = new Label
            {
                Padding = new Thickness(16, 0, 0, 0),
                BackgroundColor = Color.FromHex("#EAEAEA"),
                FontSize = 16,
                HeightRequest = 45,
                TextColor = Color.FromHex("#4A4A4A"),
                VerticalTextAlignment = TextAlignment.Center
            };
            content.Children.Add(PaymentMethod);

            // Payment buttons
            var paymentButtons = new StackLayout
            {
                Padding = new Thickness(0, 24),
                BackgroundColor = Color.White,
                Spacing = 0
            };
            var buttonStyle = new Style(typeof(Button));
            buttonStyle.Setters.Add(new Setter { Property = View.MarginProperty, Value = new Thickness(24, 12) });
            buttonStyle.Setters.Add(new Setter { Property = Button.CornerRadiusProperty, Value = 0 });
            buttonStyle.Setters.Add(new Setter { Property = Button.TextColorProperty, Value = Color.White });
            buttonStyle.Setters.Add(new Setter { Property = Button.FontFamilyProperty, Value = FromResources("SemiBold") });
            buttonStyle.Setters.Add(new Setter { Property = Button.FontAttributesProperty, Value = FontAttributes.Bold });
            paymentButtons.Resources = new ResourceDictionary { buttonStyle };

            PayWithDefault = new Button
            {
                BackgroundColor = Color.FromHex("#FEDC91"),
                TextColor = Color.Black
            };
            paymentButtons.Children.Add(PayWithDefault);

            PayWithPoints = new Button { BackgroundColor = Color.FromHex("#5B6A76") };
            paymentButtons.Children.Add(PayWithPoints);

            OtherMethod = new Button { BackgroundColor = Color.FromHex("#A2B4B8") };
            paymentButtons.Children.Add(OtherMethod);
            content.Children.Add(paymentButtons);

            scroll.Content = content;
            layoutGrid.Children.Add(scroll);

            // Slot check overlay
            FirstSlotFinder = new Grid();
            Grid.SetRowSpan(FirstSlotFinder, 2);

            var finderShade = new Grid();
            finderShade.SetValue(VisualElement.BackgroundColorProperty, FromResources("Black80"));
            FirstSlotFinder.Children.Add(finderShade);

            var finderDialog = new Grid
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.Center
            };
            var finderBackground = new BoxView { CornerRadius = 8 };
            finderBackground.SetValue(VisualElement.BackgroundColorProperty, FromResources("White"));
            finderDialog.Children.Add(finderBackground);

            var finderContent = new StackLayout
            {
                Padding = new Thickness(0, 0, 0, 16),
                Spacing = 0
            };
            CheckingSlots = new Label
            {
                Padding = new Thickness(32, 32, 32, 16),
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center
            };
            CheckingSlots.SetValue(Label.FontFamilyProperty, FromResources("Medium"));
            CheckingSlots.SetValue(Label.TextColorProperty, FromResources("Accent"));
            finderContent.Children.Add(CheckingSlots);

            var finderIndicator = new ActivityIndicator
            {
                HeightRequest = 28,
                HorizontalOptions = LayoutOptions.Center,
                IsRunning = true,
                WidthRequest = 28
            };
            finderIndicator.SetValue(ActivityIndicator.ColorProperty, FromResources("Accent"));
            finderContent.Children.Add(finderIndicator);
            finderDialog.Children.Add(finderContent);
            FirstSlotFinder.Children.Add(finderDialog);
            layoutGrid.Children.Add(FirstSlotFinder);

            // Time slot selector
            SlotSelector = new Grid();
            Grid.SetRow(SlotSelector, 0);
            Grid.SetRowSpan(SlotSelector, 2);
            SlotSelector.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            SlotSelector.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1.5, GridUnitType.Star) });

            TapCloseSelector = new TapGestureRecognizer();
            var selectorShade = new Grid();
            Grid.SetRowSpan(selectorShade, 2);
            selectorShade.SetValue(VisualElement.BackgroundColorProperty, FromResources("Black80"));
            selectorShade.GestureRecognizers.Add(TapCloseSelector);
            SlotSelector.Children.Add(selectorShade);

            var slotsScroll = new ScrollView { BackgroundColor = Color.White };
            Grid.SetRow(slotsScroll, 1);
            var slotsLayout = new StackLayout { VerticalOptions = LayoutOptions.End };
            slotsLayout.SetBinding(BindableLayout.ItemsSourceProperty, "TimeSlots");
            BindableLayout.SetItemTemplate(slotsLayout, CreateSlotTimeTemplate());
            var slotTapped = new StackLayoutItemTappedBehavior();
            slotTapped.SetBinding(StackLayoutItemTappedBehavior.CommandProperty, "Select");
            slotsLayout.Behaviors.Add(slotTapped);
            slotsScroll.Content = slotsLayout;
            SlotSelector.Children.Add(slotsScroll);
            layoutGrid.Children.Add(SlotSelector);

            Loader = new LoaderControl();
            Grid.SetRow(Loader, 0);
            Grid.SetRowSpan(Loader, 2);
            layoutGrid.Children.Add(Loader);

            Content = layoutGrid;
        }
    }
}
