/*
 * Builds the menu tab's layout in code as a six-row grid: header, site selector, category strip,
 * product list with a store-information empty view, calorie notice and a bottom bar. The basket
 * bar and the time bar share the bottom row, while the time-selector overlay and the loader span
 * several rows. The fields keep the labels, lists and tap recognizers so other code can reach
 * them.
 */
using Evvoto.Mobile.Core;
using Evvoto.Mobile.Core.ViewModel;
using Evvoto.Mobile.Core.XamarinForms.Behaviors;
using Evvoto.Mobile.Core.XamarinForms.Controls;
using Evvoto.Mobile.Core.XamarinForms.Views;
using Rg.Plugins.Popup.Services;
using System;
using System.Reactive;
using System.Reactive.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using IconControl = Evvoto.Mobile.Core.XamarinForms.Controls.Icon;

namespace RENBEMEX.Views
{
	public partial class TabOurMenu : BaseView<TabOurMenuPreferredTimeMultiSelectorViewModel>
    {
        private Label PageTitle;
        private Label MyOrders;
        private TapGestureRecognizer TapMyOrders;
        private Grid Selector;
        private TapGestureRecognizer TapSelector;
        private Label SelectedSite;
        private CollectionView Categories;
        private CollectionView Products;
        private Grid EmptyContainer;
        private Grid StoreInformation;
        private Grid BasketInformation;
        private Label BasketPrice;
        private TapGestureRecognizer TapViewBasket;
        private Label ViewBasket;
        private Label TotalBasketProducts;
        /// <summary>
        /// Occupies row 5 alongside BasketInformation.
        /// </summary>
        private Grid TimeInformation;
        private Label SelectedTime;
        private TapGestureRecognizer TapChangePreferredTime;
        private Grid TimeSelector;
        private TapGestureRecognizer TapCloseSelector;
        private LoaderControl Loader;

        private T GetResource<T>(string key)
        {
            // Page-level resources win over application resources for the same key; a missing key
            // in both throws KeyNotFoundException.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return (T)value;
            return (T)(Application.Current.Resources.TryGetValue(key, out var found) ? found : throw new System.Collections.Generic.KeyNotFoundException(key));
        }

        /// <summary>
        /// Later children draw above earlier ones, so the time selector and loader are added last
        /// to overlay the content.
        /// </summary>
        private void InitializeComponent()
        {
            var mainGrid = new Grid
            {
                BackgroundColor = GetResource<Color>("Accent"),
                RowSpacing = 0
            };
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(64) });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            PageTitle = new Label
            {
                Padding = new Thickness(36, 0, 0, 0),
                FontFamily = GetResource<string>("Bold"),
                FontSize = 20,
                TextColor = GetResource<Color>("White"),
                VerticalTextAlignment = TextAlignment.Center
            };
            Grid.SetRow(PageTitle, 0);
            mainGrid.Children.Add(PageTitle);

            TapMyOrders = new TapGestureRecognizer();
            MyOrders = new Label
            {
                Padding = new Thickness(0, 0, 36, 0),
                FontFamily = GetResource<string>("Bold"),
                FontSize = 20,
                HorizontalOptions = LayoutOptions.End,
                HorizontalTextAlignment = TextAlignment.End,
                TextColor = GetResource<Color>("White"),
                VerticalTextAlignment = TextAlignment.Center
            };
            Grid.SetRow(MyOrders, 0);
            MyOrders.GestureRecognizers.Add(TapMyOrders);
            mainGrid.Children.Add(MyOrders);

            TapSelector = new TapGestureRecognizer();
            Selector = new Grid
            {
                BackgroundColor = GetResource<Color>("Accent"),
                HeightRequest = 28
            };
            Grid.SetRow(Selector, 1);
            Selector.GestureRecognizers.Add(TapSelector);

            var siteStack = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Center,
                Orientation = StackOrientation.Horizontal,
                Spacing = 2
            };
            var pinIcon = new IconControl();
            pinIcon.SetValue(IconControl.SizeProperty, 15.5);
            pinIcon.SetValue(IconControl.SourceProperty, Icons.PushPinFilled);
            pinIcon.SetValue(View.VerticalOptionsProperty, LayoutOptions.Center);
            pinIcon.SetValue(IconControl.ColorProperty, Color.White);
            siteStack.Children.Add(pinIcon);

            SelectedSite = new Label
            {
                FontFamily = GetResource<string>("SemiBold"),
                TextColor = GetResource<Color>("White"),
                VerticalTextAlignment = TextAlignment.Center
            };
            siteStack.Children.Add(SelectedSite);
            Selector.Children.Add(siteStack);

            var selectorLine = new BoxView
            {
                HeightRequest = 0.25,
                VerticalOptions = LayoutOptions.Start,
                Color = GetResource<Color>("WhiteCC")
            };
            Selector.Children.Add(selectorLine);
            mainGrid.Children.Add(Selector);

            Categories = new CollectionView
            {
                BackgroundColor = GetResource<Color>("GrayEF"),
                HeightRequest = 54,
                ItemSizingStrategy = ItemSizingStrategy.MeasureAllItems,
                SelectionMode = SelectionMode.Single,
                VerticalOptions = LayoutOptions.Start,
                ItemsLayout = new LinearItemsLayout(ItemsLayoutOrientation.Horizontal)
            };
            Grid.SetRow(Categories, 2);
            Categories.ItemTemplate = CreateCategoryTemplate();
            mainGrid.Children.Add(Categories);

            Products = new CollectionView
            {
                BackgroundColor = GetResource<Color>("White"),
                ItemSizingStrategy = ItemSizingStrategy.MeasureFirstItem,
                SelectionMode = SelectionMode.Single
            };
            Grid.SetRow(Products, 3);
            var productTemplate = new DataTemplate();
            var productLoader = new MenuProductDataTemplate
            {
                parentValues = new object[] { productTemplate, Products, mainGrid, this },
                root = this
            };
            ((IDataTemplate)productTemplate).LoadTemplate = productLoader.LoadDataTemplate;
            Products.ItemTemplate = productTemplate;

            var emptyView = new Grid();
            EmptyContainer = new Grid();
            StoreInformation = new Grid();

            var noProductsLabel = new Label
            {
                Margin = new Thickness(32, 0),
                FontFamily = GetResource<string>("Medium"),
                FontSize = 18,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center
            };
            noProductsLabel.SetBinding(VisualElement.IsVisibleProperty, "ShowingNoProducts");
            noProductsLabel.SetBinding(Label.TextProperty, "SiteInformation");
            StoreInformation.Children.Add(noProductsLabel);

            var openingTimesStack = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Center,
                Spacing = 16,
                VerticalOptions = LayoutOptions.Center
            };
            openingTimesStack.SetBinding(VisualElement.IsVisibleProperty, "ShowingOpeningTimes");

            var siteInformationLabel = new Label
            {
                FontFamily = GetResource<string>("Medium"),
                FontSize = 18,
                HorizontalTextAlignment = TextAlignment.Center
            };
            siteInformationLabel.SetBinding(Label.TextProperty, "SiteInformation");
            openingTimesStack.Children.Add(siteInformationLabel);

            var openingTimesList = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Center,
                Spacing = 12
            };
            openingTimesList.SetBinding(BindableLayout.ItemsSourceProperty, "OpeningTimes");
            BindableLayout.SetItemTemplate(openingTimesList, CreateOpeningTimeDayTemplate());
            openingTimesStack.Children.Add(openingTimesList);
            StoreInformation.Children.Add(openingTimesStack);

            EmptyContainer.Children.Add(StoreInformation);
            emptyView.Children.Add(EmptyContainer);
            Products.EmptyView = emptyView;
            Products.Footer = new Grid { HeightRequest = 12 };
            mainGrid.Children.Add(Products);

            var calorieGrid = new Grid
            {
                BackgroundColor = Color.White,
                HeightRequest = 32
            };
            Grid.SetRow(calorieGrid, 4);
            var calorieLabel = new Label
            {
                FontSize = 12,
                HorizontalTextAlignment = TextAlignment.Center,
                Text = "Adults need around 2000 kcal a day",
                VerticalTextAlignment = TextAlignment.Center
            };
            calorieGrid.Children.Add(calorieLabel);
            mainGrid.Children.Add(calorieGrid);

            BasketInformation = new Grid
            {
                ColumnSpacing = 0,
                HeightRequest = 64
            };
            Grid.SetRow(BasketInformation, 5);
            BasketInformation.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(32, GridUnitType.Star) });
            BasketInformation.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(68, GridUnitType.Star) });

            BasketPrice = new Label
            {
                BackgroundColor = GetResource<Color>("Black"),
                CharacterSpacing = 1.2,
                FontFamily = GetResource<string>("SemiBold"),
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = GetResource<Color>("White"),
                VerticalTextAlignment = TextAlignment.Center
            };
            BasketInformation.Children.Add(BasketPrice);

            TapViewBasket = new TapGestureRecognizer();
            var viewBasketGrid = new Grid();
            Grid.SetColumn(viewBasketGrid, 1);
            viewBasketGrid.GestureRecognizers.Add(TapViewBasket);

            ViewBasket = new Label
            {
                BackgroundColor = GetResource<Color>("Accent"),
                CharacterSpacing = 1.2,
                FontFamily = GetResource<string>("Medium"),
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = GetResource<Color>("White"),
                VerticalTextAlignment = TextAlignment.Center
            };
            viewBasketGrid.Children.Add(ViewBasket);

            var basketCountGrid = new Grid
            {
                Margin = new Thickness(0, 0, 12, 0),
                HeightRequest = 32,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 32
            };
            var basketCountCircle = new BoxView
            {
                CornerRadius = new CornerRadius(16),
                Color = GetResource<Color>("White")
            };
            basketCountGrid.Children.Add(basketCountCircle);

            TotalBasketProducts = new Label
            {
                FontFamily = GetResource<string>("Bold"),
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = GetResource<Color>("Black"),
                VerticalTextAlignment = TextAlignment.Center
            };
            basketCountGrid.Children.Add(TotalBasketProducts);
            viewBasketGrid.Children.Add(basketCountGrid);
            BasketInformation.Children.Add(viewBasketGrid);

            var basketTopLine = new BoxView
            {
                HeightRequest = 0.5,
                VerticalOptions = LayoutOptions.Start,
                Color = GetResource<Color>("Black80")
            };
            Grid.SetColumnSpan(basketTopLine, 2);
            BasketInformation.Children.Add(basketTopLine);

            var basketBottomLine = new BoxView
            {
                HeightRequest = 0.5,
                VerticalOptions = LayoutOptions.End,
                Color = GetResource<Color>("Black80")
            };
            Grid.SetColumnSpan(basketBottomLine, 2);
            BasketInformation.Children.Add(basketBottomLine);
            mainGrid.Children.Add(BasketInformation);

            TimeInformation = new Grid
            {
                BackgroundColor = GetResource<Color>("Accent"),
                HeightRequest = 64
            };
            Grid.SetRow(TimeInformation, 5);

            var clockIcon = new IconControl();
            clockIcon.SetValue(View.MarginProperty, new Thickness(12, 6));
            clockIcon.SetValue(IconControl.SizeProperty, 40d);
            clockIcon.SetValue(IconControl.SourceProperty, Icons.Clock);
            clockIcon.SetValue(View.VerticalOptionsProperty, LayoutOptions.Center);
            TimeInformation.Children.Add(clockIcon);

            SelectedTime = new Label
            {
                Padding = new Thickness(64, 0, 0, 0),
                FontFamily = GetResource<string>("Medium"),
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                Text = "08:00AM",
                TextColor = GetResource<Color>("White"),
                VerticalTextAlignment = TextAlignment.Center
            };
            TimeInformation.Children.Add(SelectedTime);

            TapChangePreferredTime = new TapGestureRecognizer();
            var changeTimeLabel = new Label
            {
                Padding = new Thickness(12, 0, 16, 0),
                FontFamily = GetResource<string>("SemiBold"),
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                HorizontalOptions = LayoutOptions.End,
                Text = "Change",
                TextColor = GetResource<Color>("White"),
                TextDecorations = TextDecorations.Underline,
                VerticalTextAlignment = TextAlignment.Center
            };
            changeTimeLabel.GestureRecognizers.Add(TapChangePreferredTime);
            TimeInformation.Children.Add(changeTimeLabel);
            mainGrid.Children.Add(TimeInformation);

            TimeSelector = new Grid
            {
                RowSpacing = 0
            };
            Grid.SetRow(TimeSelector, 0);
            Grid.SetRowSpan(TimeSelector, 6);
            TimeSelector.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            TimeSelector.RowDefinitions.Add(new RowDefinition { Height = new GridLength(48) });
            TimeSelector.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1.5, GridUnitType.Star) });

            TapCloseSelector = new TapGestureRecognizer();
            var closeArea = new Grid
            {
                BackgroundColor = GetResource<Color>("Black80")
            };
            closeArea.GestureRecognizers.Add(TapCloseSelector);
            TimeSelector.Children.Add(closeArea);

            var selectTimeLabel = new Label
            {
                BackgroundColor = GetResource<Color>("Accent"),
                FontSize = Device.GetNamedSize(NamedSize.Caption, typeof(Label)),
                HorizontalTextAlignment = TextAlignment.Center,
                Text = "Select your preferred time for collection",
                TextColor = GetResource<Color>("White"),
                VerticalTextAlignment = TextAlignment.Center
            };
            Grid.SetRow(selectTimeLabel, 1);
            TimeSelector.Children.Add(selectTimeLabel);

            var timesScroll = new ScrollView
            {
                BackgroundColor = Color.White
            };
            Grid.SetRow(timesScroll, 2);

            var timesList = new StackLayout
            {
                VerticalOptions = LayoutOptions.Start
            };
            timesList.SetBinding(BindableLayout.ItemsSourceProperty, "Times");
            BindableLayout.SetItemTemplate(timesList, CreatePreferredTimeTemplate());

            var timeTappedBehavior = new StackLayoutItemTappedBehavior();
            timeTappedBehavior.SetBinding(StackLayoutItemTappedBehavior.CommandProperty, "SelectPreferredTime");
            timesList.Behaviors.Add(timeTappedBehavior);

            timesScroll.Content = timesList;
            TimeSelector.Children.Add(timesScroll);
            mainGrid.Children.Add(TimeSelector);

            Loader = new LoaderControl();
            Grid.SetRow(Loader, 0);
            Grid.SetRowSpan(Loader, 5);
            mainGrid.Children.Add(Loader);

            Content = mainGrid;
        }
    }
}
