/*
 * Builds the orders page in code. Named styles go into the page resources, then a four-row grid
 * holds a header with a back tap area, two tab labels over a selector bar, an orders list with an
 * empty-state panel, a button, and a loader over rows 2–3.
 */
using System;

using Evvoto.Mobile.Core;
using Evvoto.Mobile.Core.Models;
using Evvoto.Mobile.Core.ViewModel;
using Evvoto.Mobile.Core.XamarinForms;
using Evvoto.Mobile.Core.XamarinForms.Controls;
using Evvoto.Mobile.Core.XamarinForms.Views;
using Rg.Plugins.Popup.Services;
using RENBEMEX.DataTemplates;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Evvoto.Mobile.Core.Models.Location;
using System.Reactive.Linq;
using ReactiveUI;
using System.Reactive.Disposables;
using IconControl = Evvoto.Mobile.Core.XamarinForms.Controls.Icon;

namespace RENBEMEX.Views
{
    public partial class YourOrders : BaseView<YourOrdersViewModel>
    {
        /// <summary>
        /// These controls stay null until InitializeComponent runs.
        /// </summary>
        private Label PageTitle;
        private TapGestureRecognizer TapBack;
        private Label Today;
        private TapGestureRecognizer TapToday;
        private Label Previous;
        private TapGestureRecognizer TapPrevious;
        private BoxView Selector;
        private CollectionView Orders;
        private Label NoOrdersTitle;
        private Label NoOrdersHowTo;
        private Button StartOrdering;
        private LoaderControl Loader;

        /// <summary>
        /// A missing application resource key throws KeyNotFoundException, so every key used below
        /// must exist before the page is built.
        /// </summary>
        private static object StaticResource(string key) => Application.Current.Resources.TryGetValue(key, out var found) ? found : throw new System.Collections.Generic.KeyNotFoundException(key);

        private void InitializeComponent()
        {
            var resources = new ResourceDictionary();

            var mainContainerStyle = new Style(typeof(Grid));
            mainContainerStyle.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = StaticResource("White") });
            mainContainerStyle.Setters.Add(new Setter { Property = Grid.RowSpacingProperty, Value = 0d });
            resources.Add("YourOrdersMainContainerStyle", mainContainerStyle);

            var backIconStyle = new Style(typeof(IconControl));
            backIconStyle.Setters.Add(new Setter { Property = View.MarginProperty, Value = new Thickness(8d, 0d) });
            backIconStyle.Setters.Add(new Setter { Property = IconControl.SizeProperty, Value = 32d });
            backIconStyle.Setters.Add(new Setter { Property = IconControl.SourceProperty, Value = Icons.ArrowRounded });
            backIconStyle.Setters.Add(new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.Center });
            backIconStyle.Setters.Add(new Setter { Property = IconControl.ColorProperty, Value = StaticResource("Black") });
            resources.Add("YourOrdersBackIconStyle", backIconStyle);

            var titleStyle = new Style(typeof(Label));
            titleStyle.Setters.Add(new Setter { Property = Label.PaddingProperty, Value = new Thickness(48d, 0d, 0d, 0d) });
            titleStyle.Setters.Add(new Setter { Property = Label.FontFamilyProperty, Value = StaticResource("Medium") });
            titleStyle.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = Device.GetNamedSize(NamedSize.Large, typeof(Label)) });
            titleStyle.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = StaticResource("Black") });
            titleStyle.Setters.Add(new Setter { Property = Label.VerticalTextAlignmentProperty, Value = TextAlignment.Center });
            resources.Add("YourOrdersTitleStyle", titleStyle);

            var todayStyle = new Style(typeof(Label));
            todayStyle.Setters.Add(new Setter { Property = Label.CharacterSpacingProperty, Value = 1.1 });
            todayStyle.Setters.Add(new Setter { Property = Label.FontFamilyProperty, Value = StaticResource("SemiBold") });
            todayStyle.Setters.Add(new Setter { Property = Label.HorizontalTextAlignmentProperty, Value = TextAlignment.Center });
            todayStyle.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = StaticResource("Black") });
            todayStyle.Setters.Add(new Setter { Property = Label.VerticalTextAlignmentProperty, Value = TextAlignment.Center });
            resources.Add("YourOrdersTodayStyle", todayStyle);

            var previousStyle = new Style(typeof(Label)) { BasedOn = todayStyle };
            previousStyle.Setters.Add(new Setter { Property = Grid.ColumnProperty, Value = 1 });
            resources.Add("YourOrdersPreviousStyle", previousStyle);

            var selectorStyle = new Style(typeof(BoxView));
            selectorStyle.Setters.Add(new Setter { Property = VisualElement.HeightRequestProperty, Value = 4.5 });
            selectorStyle.Setters.Add(new Setter { Property = VisualElement.TranslationYProperty, Value = 1d });
            selectorStyle.Setters.Add(new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.End });
            selectorStyle.Setters.Add(new Setter { Property = BoxView.ColorProperty, Value = StaticResource("Black") });
            resources.Add("YourOrdersSelectorStyle", selectorStyle);

            var ordersStyle = new Style(typeof(CollectionView));
            ordersStyle.Setters.Add(new Setter { Property = Grid.RowProperty, Value = 2 });
            ordersStyle.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = StaticResource("GrayE6") });
            ordersStyle.Setters.Add(new Setter
            {
                Property = StructuredItemsView.ItemsLayoutProperty,
                Value = new LinearItemsLayout(ItemsLayoutOrientation.Vertical) { ItemSpacing = 10d }
            });
            resources.Add("YourOrdersOrdersStyle", ordersStyle);

            var startOrderingStyle = new Style(typeof(Button));
            startOrderingStyle.Setters.Add(new Setter { Property = Grid.RowProperty, Value = 3 });
            startOrderingStyle.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = StaticResource("Accent") });
            startOrderingStyle.Setters.Add(new Setter { Property = Button.CornerRadiusProperty, Value = 0 });
            startOrderingStyle.Setters.Add(new Setter { Property = Button.FontFamilyProperty, Value = StaticResource("SemiBold") });
            startOrderingStyle.Setters.Add(new Setter { Property = Button.FontSizeProperty, Value = Device.GetNamedSize(NamedSize.Medium, typeof(Button)) });
            startOrderingStyle.Setters.Add(new Setter { Property = VisualElement.HeightRequestProperty, Value = 64d });
            startOrderingStyle.Setters.Add(new Setter { Property = Button.TextColorProperty, Value = Color.White });
            resources.Add("YourOrdersStartOrderingStyle", startOrderingStyle);

            var noOrdersContainerStyle = new Style(typeof(StackLayout));
            noOrdersContainerStyle.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = StaticResource("Accent") });
            noOrdersContainerStyle.Setters.Add(new Setter { Property = StackLayout.SpacingProperty, Value = 0d });
            resources.Add("YourOrdersNoOrdersContainerStyle", noOrdersContainerStyle);

            var noOrdersIconStyle = new Style(typeof(IconControl));
            noOrdersIconStyle.Setters.Add(new Setter { Property = View.MarginProperty, Value = new Thickness(0d, 32d, 0d, 0d) });
            noOrdersIconStyle.Setters.Add(new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Center });
            noOrdersIconStyle.Setters.Add(new Setter { Property = IconControl.SourceProperty, Value = Icons.HandDishWithStars });
            noOrdersIconStyle.Setters.Add(new Setter { Property = IconControl.ColorProperty, Value = StaticResource("White") });
            noOrdersIconStyle.Setters.Add(new Setter
            {
                Property = IconControl.SizeProperty,
                Value = ((IMarkupExtension<double>)new DisplayPercentageExtension { WidthPercentage = 0.75 }).ProvideValue(null)
            });
            resources.Add("YourOrdersNoOrdersIconStyle", noOrdersIconStyle);

            var noOrdersTitleStyle = new Style(typeof(Label));
            noOrdersTitleStyle.Setters.Add(new Setter { Property = Label.FontFamilyProperty, Value = StaticResource("Medium") });
            noOrdersTitleStyle.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = 26d });
            noOrdersTitleStyle.Setters.Add(new Setter { Property = Label.HorizontalTextAlignmentProperty, Value = TextAlignment.Center });
            noOrdersTitleStyle.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = StaticResource("Black") });
            resources.Add("YourOrdersNoOrdersTitleStyle", noOrdersTitleStyle);

            var noOrdersHowToStyle = new Style(typeof(Label));
            noOrdersHowToStyle.Setters.Add(new Setter { Property = View.MarginProperty, Value = new Thickness(0d, 24d) });
            noOrdersHowToStyle.Setters.Add(new Setter { Property = Label.CharacterSpacingProperty, Value = 1.1 });
            noOrdersHowToStyle.Setters.Add(new Setter { Property = Label.HorizontalTextAlignmentProperty, Value = TextAlignment.Center });
            noOrdersHowToStyle.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = StaticResource("Black") });
            noOrdersHowToStyle.Setters.Add(new Setter { Property = Label.FontFamilyProperty, Value = StaticResource("Medium") });
            noOrdersHowToStyle.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = 18d });
            noOrdersHowToStyle.Setters.Add(new Setter { Property = Label.LineHeightProperty, Value = 1.15 });
            resources.Add("YourOrdersNoOrdersHowToStyle", noOrdersHowToStyle);

            Resources = resources;

            var mainGrid = new Grid { Style = mainContainerStyle };
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(64) });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(45) });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            var backIcon = new IconControl { Style = backIconStyle };
            mainGrid.Children.Add(backIcon);

            PageTitle = new Label { Style = titleStyle };
            mainGrid.Children.Add(PageTitle);

            TapBack = new TapGestureRecognizer();
            var backArea = new Grid();
            backArea.GestureRecognizers.Add(TapBack);
            mainGrid.Children.Add(backArea);

            var tabs = new Grid { ColumnSpacing = 0d };
            Grid.SetRow(tabs, 1);
            tabs.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            tabs.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            TapToday = new TapGestureRecognizer();
            Today = new Label { Style = todayStyle };
            Today.GestureRecognizers.Add(TapToday);
            tabs.Children.Add(Today);

            TapPrevious = new TapGestureRecognizer();
            Previous = new Label { Style = previousStyle };
            Previous.GestureRecognizers.Add(TapPrevious);
            tabs.Children.Add(Previous);

            Selector = new BoxView { Style = selectorStyle };
            tabs.Children.Add(Selector);

            mainGrid.Children.Add(tabs);

            Orders = new CollectionView { Style = ordersStyle };
            Orders.ItemTemplate = new DataTemplate(typeof(OrderDoneTemplate));

            var noOrders = new StackLayout
            {
                Style = noOrdersContainerStyle,
                VerticalOptions = LayoutOptions.Center
            };

            var noOrdersIconContainer = new Grid();
            noOrdersIconContainer.Children.Add(new IconControl { Style = noOrdersIconStyle });
            noOrders.Children.Add(noOrdersIconContainer);

            NoOrdersTitle = new Label { Style = noOrdersTitleStyle };
            noOrders.Children.Add(NoOrdersTitle);

            NoOrdersHowTo = new Label { Style = noOrdersHowToStyle };
            noOrders.Children.Add(NoOrdersHowTo);

            Orders.EmptyView = noOrders;
            mainGrid.Children.Add(Orders);

            StartOrdering = new Button();
            Grid.SetRow(StartOrdering, 3);
            StartOrdering.BackgroundColor = (Color)StaticResource("Accent");
            StartOrdering.Style = (Style)StaticResource("LoginButtonStyle");
            StartOrdering.TextColor = Color.White;
            mainGrid.Children.Add(StartOrdering);

            Loader = new LoaderControl();
            Grid.SetRow(Loader, 2);
            Grid.SetRowSpan(Loader, 2);
            mainGrid.Children.Add(Loader);

            Content = mainGrid;
        }
    }
}
