/*
 * Builds the checkout page entirely in code. A 64-unit header row holds a back tap area over the
 * title, and a scrolling body shows order details, the bound item list, points, total and three
 * payment buttons. A table-number overlay and a loader are added after the body, so they draw
 * above it. Bindings are wired only when the view activates.
 */
using System.Reactive;
using System.Reactive.Disposables;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using IconControl = Evvoto.Mobile.Core.XamarinForms.Controls.Icon;
using Evvoto.Mobile.Core;
using Evvoto.Mobile.Core.Models;
using Evvoto.Mobile.Core.ViewModel;
using Evvoto.Mobile.Core.XamarinForms.Controls;
using Evvoto.Mobile.Core.XamarinForms.Views;
using Evvoto.Mobile.JudoPay;
using ReactiveUI;

namespace RENBEMEX.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CheckoutTable : Evvoto.Mobile.Core.XamarinForms.Views.BaseView<CheckoutTableViewModel>
    {
        /// <summary>
        /// These fields stay null until InitializeComponent assigns them.
        /// </summary>
        private Label PageTitle;
        private TapGestureRecognizer TapBack;
        private Label FoodInfo;
        private Label Today;
        private Label TableNumberText;
        private TapGestureRecognizer TapChangeTable;
        private Label Change;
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
        private ScrollView TableContainer;
        private Label TableNumberTitle;
        private EntryUnderlined TableNumber;
        private Button SetTableNumber;
        private LoaderControl Loader;

        public CheckoutTable()
        {
            InitializeComponent();
            // InitializeComponent must run before this, because the binding setup uses the control
            // fields.
            this.WhenActivated(SetupBindings);
        }

        private static T GetResource<T>(string key)
        {
            // A missing key throws a KeyNotFoundException naming the key, and a resource of
            // another type fails the cast.
            return (T)(Application.Current.Resources.TryGetValue(key, out var found) ? found : throw new System.Collections.Generic.KeyNotFoundException(key));
        }

        /// <summary>
        /// Children are added in drawing order. TableContainer and Loader come last so they cover
        /// the scroll content.
        /// </summary>
        private void InitializeComponent()
        {
            var layout = new Grid();
            layout.RowDefinitions.Add(new RowDefinition { Height = new GridLength(64) });
            layout.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            // Header
            var backIcon = new IconControl
            {
                Margin = new Thickness(8, 0),
                VerticalOptions = LayoutOptions.Center,
                Color = GetResource<Color>("Accent")
            };
            backIcon.SetValue(IconControl.SizeProperty, 32d);
            backIcon.SetValue(IconControl.SourceProperty, Icons.ArrowRounded);
            layout.Children.Add(backIcon);

            PageTitle = new Label
            {
                Padding = new Thickness(48, 0, 0, 0),
                FontFamily = GetResource<string>("Medium"),
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                TextColor = GetResource<Color>("Black"),
                VerticalTextAlignment = TextAlignment.Center
            };
            Grid.SetRow(PageTitle, 0);
            layout.Children.Add(PageTitle);

            TapBack = new TapGestureRecognizer();
            var backArea = new Grid
            {
                HorizontalOptions = LayoutOptions.Start,
                WidthRequest = 64
            };
            Grid.SetRow(backArea, 0);
            backArea.GestureRecognizers.Add(TapBack);
            layout.Children.Add(backArea);

            // Checkout content
            var scroll = new ScrollView();
            Grid.SetRow(scroll, 1);
            var content = new StackLayout();

            FoodInfo = new Label
            {
                Padding = new Thickness(48, 24),
                BackgroundColor = GetResource<Color>("GrayEA"),
                CharacterSpacing = -0.25,
                FontFamily = GetResource<string>("Regular"),
                FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = GetResource<Color>("Black")
            };
            content.Children.Add(FoodInfo);

            var detailsGrid = new Grid
            {
                Padding = new Thickness(22, 18),
                BackgroundColor = Color.White,
                ColumnSpacing = 22,
                RowSpacing = 0
            };
            detailsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(35) });
            detailsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            detailsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(10, GridUnitType.Star) });
            detailsGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(35) });
            detailsGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(60) });
            detailsGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(6) });
            detailsGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(35) });
            detailsGrid.RowDefinitions.Add(new RowDefinition());

            var calendarIcon = new IconControl { Color = GetResource<Color>("Accent") };
            calendarIcon.SetValue(IconControl.SourceProperty, Icons.Calendar);
            detailsGrid.Children.Add(calendarIcon);

            Today = new Label
            {
                FontSize = 16,
                TextColor = GetResource<Color>("Black"),
                VerticalTextAlignment = TextAlignment.Center
            };
            Grid.SetRow(Today, 0);
            Grid.SetColumn(Today, 1);
            detailsGrid.Children.Add(Today);

            var tableGrid = new Grid();
            Grid.SetRow(tableGrid, 1);
            Grid.SetColumnSpan(tableGrid, 3);
            tableGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(35) });
            tableGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            tableGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            var tableIcon = new IconControl
            {
                VerticalOptions = LayoutOptions.Center,
                Color = GetResource<Color>("Accent")
            };
            tableIcon.SetValue(IconControl.SourceProperty, Icons.Table);
            tableGrid.Children.Add(tableIcon);

            TableNumberText = new Label
            {
                Margin = new Thickness(17),
                FontSize = 16,
                HorizontalTextAlignment = TextAlignment.Start,
                TextColor = GetResource<Color>("Black"),
                VerticalTextAlignment = TextAlignment.Center
            };
            Grid.SetColumn(TableNumberText, 1);
            tableGrid.Children.Add(TableNumberText);

            TapChangeTable = new TapGestureRecognizer();
            Change = new Label
            {
                FontSize = 14,
                HorizontalOptions = LayoutOptions.End,
                HorizontalTextAlignment = TextAlignment.End,
                TextColor = GetResource<Color>("Accent"),
                VerticalTextAlignment = TextAlignment.Center
            };
            Grid.SetColumn(Change, 2);
            Change.GestureRecognizers.Add(TapChangeTable);
            tableGrid.Children.Add(Change);
            detailsGrid.Children.Add(tableGrid);

            var siteIcon = new IconControl { Color = GetResource<Color>("Accent") };
            Grid.SetRow(siteIcon, 3);
            Grid.SetColumn(siteIcon, 0);
            siteIcon.SetValue(IconControl.SourceProperty, Icons.PushPin);
            detailsGrid.Children.Add(siteIcon);

            SiteName = new Label
            {
                FontSize = 16,
                TextColor = GetResource<Color>("Black"),
                VerticalTextAlignment = TextAlignment.Center
            };
            Grid.SetRow(SiteName, 3);
            Grid.SetColumn(SiteName, 1);
            detailsGrid.Children.Add(SiteName);

            OrderingTime = new Label
            {
                FontSize = 14,
                TextColor = GetResource<Color>("Gray7D"),
                VerticalTextAlignment = TextAlignment.Center
            };
            Grid.SetRow(OrderingTime, 4);
            Grid.SetColumn(OrderingTime, 1);
            detailsGrid.Children.Add(OrderingTime);
            content.Children.Add(detailsGrid);

            OrderSummary = new Label
            {
                Padding = new Thickness(16, 0, 0, 0),
                BackgroundColor = GetResource<Color>("GrayEA"),
                FontSize = 16,
                HeightRequest = 48,
                TextColor = GetResource<Color>("Gray4A"),
                VerticalTextAlignment = TextAlignment.Center
            };
            content.Children.Add(OrderSummary);

            // Ordered items
            var itemsStack = new StackLayout { BackgroundColor = Color.White };
            itemsStack.SetBinding(BindableLayout.ItemsSourceProperty, "Items");
            BindableLayout.SetItemTemplate(itemsStack, BasketProductItemTemplate);
            content.Children.Add(itemsStack);

            // Points
            var pointsStack = new StackLayout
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
            pointsStack.Children.Add(pointsGrid);

            pointsStack.Children.Add(new BoxView
            {
                BackgroundColor = Color.FromHex("#D8D8D8"),
                HeightRequest = 1
            });
            content.Children.Add(pointsStack);

            // Total
            var totalStack = new StackLayout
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
                TextColor = Color.FromHex("#000000"),
                VerticalTextAlignment = TextAlignment.Center
            };
            totalGrid.Children.Add(Total);

            TotalPrice = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                HorizontalOptions = LayoutOptions.End,
                HorizontalTextAlignment = TextAlignment.End,
                TextColor = Color.FromHex("#000000"),
                VerticalTextAlignment = TextAlignment.Center
            };
            Grid.SetColumn(TotalPrice, 1);
            totalGrid.Children.Add(TotalPrice);
            totalStack.Children.Add(totalGrid);
            content.Children.Add(totalStack);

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
            var buttonStyle = new Style(typeof(Button));
            buttonStyle.Setters.Add(new Setter { Property = View.MarginProperty, Value = new Thickness(24, 12) });
            buttonStyle.Setters.Add(new Setter { Property = Button.CornerRadiusProperty, Value = 0 });
            buttonStyle.Setters.Add(new Setter { Property = Button.TextColorProperty, Value = Color.FromHex("#FFFFFF") });
            buttonStyle.Setters.Add(new Setter { Property = Button.FontFamilyProperty, Value = GetResource<string>("SemiBold") });
            buttonStyle.Setters.Add(new Setter { Property = Button.FontAttributesProperty, Value = FontAttributes.Bold });
            var buttonResources = new ResourceDictionary();
            buttonResources.Add(buttonStyle);

            var paymentStack = new StackLayout
            {
                Padding = new Thickness(0, 24),
                BackgroundColor = Color.White,
                Spacing = 0,
                Resources = buttonResources
            };

            PayWithDefault = new Button { BackgroundColor = Color.FromHex("#27394A") };
            paymentStack.Children.Add(PayWithDefault);

            PayWithPoints = new Button { BackgroundColor = Color.FromHex("#5B6A76") };
            paymentStack.Children.Add(PayWithPoints);

            OtherMethod = new Button { BackgroundColor = Color.FromHex("#A2B4B8") };
            paymentStack.Children.Add(OtherMethod);
            content.Children.Add(paymentStack);

            scroll.Content = content;
            layout.Children.Add(scroll);

            // Table number overlay
            TableContainer = new ScrollView();
            Grid.SetRow(TableContainer, 1);
            var overlayGrid = new Grid();

            overlayGrid.Children.Add(new Grid { BackgroundColor = GetResource<Color>("Black80") });

            var dialogGrid = new Grid
            {
                Margin = new Thickness(24, 0),
                VerticalOptions = LayoutOptions.Center
            };
            dialogGrid.Children.Add(new BoxView
            {
                BackgroundColor = Color.White,
                CornerRadius = new CornerRadius(6)
            });

            var dialogStack = new StackLayout
            {
                Padding = new Thickness(0, 32),
                Spacing = 0
            };

            TableNumberTitle = new Label
            {
                Margin = new Thickness(16, 4),
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Color.FromHex("#000000")
            };
            dialogStack.Children.Add(TableNumberTitle);

            TableNumber = new EntryUnderlined { Margin = new Thickness(16, 0) };
            dialogStack.Children.Add(TableNumber);

            dialogStack.Children.Add(new BoxView
            {
                Margin = new Thickness(24, 0),
                HeightRequest = 1,
                VerticalOptions = LayoutOptions.End,
                Color = Color.FromHex("#27394A")
            });

            SetTableNumber = new Button
            {
                Margin = new Thickness(24, 16, 24, 0),
                BackgroundColor = GetResource<Color>("Accent"),
                CornerRadius = 0,
                TextColor = Color.White
            };
            dialogStack.Children.Add(SetTableNumber);

            dialogGrid.Children.Add(dialogStack);
            overlayGrid.Children.Add(dialogGrid);
            TableContainer.Content = overlayGrid;
            layout.Children.Add(TableContainer);

            Loader = new LoaderControl();
            Grid.SetRowSpan(Loader, 2);
            layout.Children.Add(Loader);

            Content = layout;
        }
    }
}
