/*
 * Builds the order detail page in code: a 64-unit header row, then a body row where a scrolling
 * detail list and a hidden receipt view overlap, with a loader covering both rows.
 */
using Evvoto.Mobile.Core;
using Evvoto.Mobile.Core.ViewModel;
using Evvoto.Mobile.Core.XamarinForms.Controls;
using Evvoto.Mobile.Core.XamarinForms.Views;
using Xamarin.Forms;
using IconControl = Evvoto.Mobile.Core.XamarinForms.Controls.Icon;

namespace RENBEMEX.Views
{
    public partial class OrderDetail : BaseView<OrderDetailViewModel>
    {
        private Label PageTitle;
        private TapGestureRecognizer TapBack;
        private Label OrderSummary;
        private Label Total;
        private Label PickupDetails;
        private Label CollectionDate;
        private Grid CollectionTimeContainer;
        private Label CollectionTime;
        private Grid TableNumberContainer;
        private Label TableNumber;
        private Label SelectedLocation;
        private Label OpeningTime;
        private Label OrderNumber;
        private Label OrderToken;
        private Label PointsCollected;
        private LoaderControl Loader;

        /// <summary>
        /// Views in one cell stack in the order they are added, so the back tap area sits over the
        /// title's left edge and the loader, added last, covers everything.
        /// </summary>
        private void InitializeComponent()
        {
            var detailColumns = new ColumnDefinitionCollection
            {
                new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) },
                new ColumnDefinition { Width = new GridLength(8, GridUnitType.Star) }
            };

            var labelTitleSeparator = new Style(typeof(Label))
            {
                Setters =
                {
                    new Setter { Property = Label.PaddingProperty, Value = new Thickness(16, 0, 0, 8) },
                    new Setter { Property = VisualElement.BackgroundColorProperty, Value = StaticResource<Color>("GrayEA") },
                    new Setter { Property = FlexLayout.AlignSelfProperty, Value = FlexAlignSelf.Stretch },
                    new Setter { Property = Label.FontFamilyProperty, Value = StaticResource<string>("Regular") },
                    new Setter { Property = VisualElement.HeightRequestProperty, Value = 48d },
                    new Setter { Property = Label.TextColorProperty, Value = StaticResource<Color>("Gray4A") },
                    new Setter { Property = Label.VerticalTextAlignmentProperty, Value = TextAlignment.End }
                }
            };

            var gridDetails = new Style(typeof(Grid))
            {
                Setters =
                {
                    new Setter { Property = Grid.ColumnDefinitionsProperty, Value = detailColumns },
                    new Setter { Property = VisualElement.HeightRequestProperty, Value = 54d }
                }
            };

            var detailResources = new ResourceDictionary
            {
                { "DetailColumns", detailColumns },
                { "LabelTitleSeparator", labelTitleSeparator },
                { "GridDetails", gridDetails }
            };

            IconControl CreateDetailIcon(string source)
            {
                var icon = new IconControl
                {
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    Color = StaticResource<Color>("Black")
                };
                icon.SetValue(IconControl.SourceProperty, source);
                return icon;
            }

            Label CreateDetailLabel()
            {
                var label = new Label
                {
                    FontSize = 16,
                    TextColor = StaticResource<Color>("Black"),
                    VerticalTextAlignment = TextAlignment.Center
                };
                Grid.SetColumn(label, 1);
                return label;
            }

            var rootGrid = new Grid
            {
                RowSpacing = 0,
                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(64) },
                    new RowDefinition { Height = GridLength.Star }
                }
            };

            var backIcon = new IconControl
            {
                Margin = new Thickness(8, 0),
                VerticalOptions = LayoutOptions.Center,
                Color = StaticResource<Color>("Black")
            };
            backIcon.SetValue(IconControl.SizeProperty, 32d);
            backIcon.SetValue(IconControl.SourceProperty, Icons.ArrowRounded);
            rootGrid.Children.Add(backIcon);

            PageTitle = new Label
            {
                Padding = new Thickness(48, 0, 0, 0),
                FontFamily = StaticResource<string>("Medium"),
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                TextColor = StaticResource<Color>("Black"),
                VerticalTextAlignment = TextAlignment.Center
            };
            Grid.SetRow(PageTitle, 0);
            rootGrid.Children.Add(PageTitle);

            TapBack = new TapGestureRecognizer();
            var backArea = new Grid
            {
                HorizontalOptions = LayoutOptions.Start,
                WidthRequest = 64
            };
            Grid.SetRow(backArea, 0);
            backArea.GestureRecognizers.Add(TapBack);
            rootGrid.Children.Add(backArea);

            var detailsScroll = new ScrollView();
            Grid.SetRow(detailsScroll, 1);

            var details = new FlexLayout
            {
                Direction = FlexDirection.Column,
                Resources = detailResources
            };

            OrderSummary = new Label { Style = labelTitleSeparator };
            details.Children.Add(OrderSummary);

            var summaryProducts = new StackLayout { BackgroundColor = StaticResource<Color>("White") };
            summaryProducts.SetBinding(BindableLayout.ItemsSourceProperty, "Products");
            BindableLayout.SetItemTemplate(summaryProducts, new DataTemplate(CreateProductView));
            details.Children.Add(summaryProducts);

            var totalGrid = new Grid
            {
                HeightRequest = 76,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = new GridLength(72) }
                }
            };
            Total = new Label
            {
                Padding = new Thickness(16, 0, 0, 0),
                CharacterSpacing = 1.2,
                FontFamily = StaticResource<string>("Medium"),
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                HorizontalTextAlignment = TextAlignment.Start,
                TextColor = StaticResource<Color>("Black"),
                VerticalTextAlignment = TextAlignment.Center
            };
            totalGrid.Children.Add(Total);
            var totalPrice = new Label
            {
                CharacterSpacing = 1.2,
                FontFamily = StaticResource<string>("Medium"),
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                TextColor = Color.Black,
                VerticalTextAlignment = TextAlignment.Center
            };
            Grid.SetColumn(totalPrice, 1);
            totalPrice.SetBinding(Label.TextProperty, "ShortTotalPrice");
            totalGrid.Children.Add(totalPrice);
            details.Children.Add(totalGrid);

            PickupDetails = new Label { Style = labelTitleSeparator };
            details.Children.Add(PickupDetails);

            var collectionDateContainer = new Grid { Style = gridDetails };
            var calendarIcon = CreateDetailIcon(Icons.Calendar);
            calendarIcon.SetValue(IconControl.SizeProperty, 28d);
            collectionDateContainer.Children.Add(calendarIcon);
            CollectionDate = CreateDetailLabel();
            collectionDateContainer.Children.Add(CollectionDate);
            details.Children.Add(collectionDateContainer);

            CollectionTimeContainer = new Grid { Style = gridDetails };
            CollectionTimeContainer.Children.Add(CreateDetailIcon(Icons.Clock));
            CollectionTime = CreateDetailLabel();
            CollectionTimeContainer.Children.Add(CollectionTime);
            details.Children.Add(CollectionTimeContainer);

            TableNumberContainer = new Grid { Style = gridDetails };
            var tableIcon = CreateDetailIcon(Icons.Table);
            tableIcon.SetValue(IconControl.SizeProperty, 32d);
            TableNumberContainer.Children.Add(tableIcon);
            TableNumber = CreateDetailLabel();
            TableNumberContainer.Children.Add(TableNumber);
            details.Children.Add(TableNumberContainer);

            var locationContainer = new Grid
            {
                Margin = new Thickness(0, 0, 0, 24),
                Style = gridDetails
            };
            locationContainer.Children.Add(CreateDetailIcon(Icons.PushPin));
            SelectedLocation = CreateDetailLabel();
            locationContainer.Children.Add(SelectedLocation);
            OpeningTime = new Label
            {
                CharacterSpacing = 1.1,
                FontFamily = StaticResource<string>("Regular"),
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                TextColor = Color.FromRgb(124, 124, 124),
                TranslationY = 24,
                VerticalTextAlignment = TextAlignment.Center
            };
            Grid.SetColumn(OpeningTime, 1);
            locationContainer.Children.Add(OpeningTime);
            details.Children.Add(locationContainer);

            OrderNumber = new Label { Style = labelTitleSeparator };
            details.Children.Add(OrderNumber);

            OrderToken = new Label
            {
                Padding = new Thickness(16, 0, 0, 0),
                BackgroundColor = StaticResource<Color>("White"),
                HeightRequest = 64,
                TextColor = Color.FromRgb(83, 83, 83),
                VerticalTextAlignment = TextAlignment.Center
            };
            details.Children.Add(OrderToken);

            detailsScroll.Content = details;
            rootGrid.Children.Add(detailsScroll);

            var receiptScroll = new ScrollView
            {
                BackgroundColor = Color.FromRgb(234, 234, 234),
                IsVisible = false
            };
            Grid.SetRow(receiptScroll, 1);

            var receipt = new StackLayout();

            var receiptProducts = new StackLayout
            {
                Padding = new Thickness(0, 0, 0, 10),
                BackgroundColor = Color.White,
                Spacing = 0
            };
            receiptProducts.SetBinding(BindableLayout.ItemsSourceProperty, "Products");
            BindableLayout.SetItemTemplate(receiptProducts, new DataTemplate(CreateProductView));
            receipt.Children.Add(receiptProducts);

            var receiptFooter = new StackLayout { Spacing = 0 };

            var paymentGrid = new Grid
            {
                Padding = new Thickness(22, 18),
                BackgroundColor = Color.White,
                ColumnSpacing = 22,
                RowSpacing = 0,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(35) },
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition()
                },
                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(35) },
                    new RowDefinition { Height = new GridLength(22) },
                    new RowDefinition { Height = new GridLength(35) },
                    new RowDefinition()
                }
            };
            receiptFooter.Children.Add(paymentGrid);

            receiptFooter.Children.Add(new BoxView { HeightRequest = 22 });

            var cardPanel = new StackLayout
            {
                BackgroundColor = Color.White,
                Spacing = 0
            };
            var cardGrid = new Grid
            {
                Padding = new Thickness(15),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(6, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(4, GridUnitType.Star) }
                }
            };
            var cardEnding = new Label
            {
                HorizontalTextAlignment = TextAlignment.Start,
                TextColor = Color.FromRgb(85, 85, 85),
                VerticalTextAlignment = TextAlignment.Center
            };
            cardEnding.SetBinding(Label.TextProperty, "SelectedCardEndingText");
            cardGrid.Children.Add(cardEnding);
            cardPanel.Children.Add(cardGrid);
            receiptFooter.Children.Add(cardPanel);

            var pointsPanel = new StackLayout
            {
                BackgroundColor = Color.White,
                HeightRequest = 49,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0
            };
            var pointsGrid = new Grid
            {
                Padding = new Thickness(15),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                ColumnDefinitions =
                {
                    new ColumnDefinition(),
                    new ColumnDefinition()
                }
            };
            PointsCollected = new Label
            {
                HorizontalTextAlignment = TextAlignment.Start,
                TextColor = Color.FromRgb(85, 85, 85),
                VerticalTextAlignment = TextAlignment.Center
            };
            pointsGrid.Children.Add(PointsCollected);
            var totalDiscount = new Label
            {
                HorizontalOptions = LayoutOptions.End,
                HorizontalTextAlignment = TextAlignment.End,
                TextColor = Color.FromRgb(85, 85, 85),
                VerticalTextAlignment = TextAlignment.Center
            };
            Grid.SetColumn(totalDiscount, 1);
            totalDiscount.SetBinding(Label.TextProperty, "TotalDiscount");
            pointsGrid.Children.Add(totalDiscount);
            pointsPanel.Children.Add(pointsGrid);
            pointsPanel.Children.Add(new BoxView
            {
                BackgroundColor = Color.FromRgb(216, 216, 216),
                HeightRequest = 1
            });
            receiptFooter.Children.Add(pointsPanel);

            var bottomPanel = new StackLayout
            {
                BackgroundColor = Color.White,
                HeightRequest = 89,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0
            };
            bottomPanel.Children.Add(new Grid
            {
                Padding = new Thickness(15),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                ColumnDefinitions =
                {
                    new ColumnDefinition(),
                    new ColumnDefinition()
                }
            });
            bottomPanel.Children.Add(new BoxView
            {
                BackgroundColor = Color.FromRgb(216, 216, 216),
                HeightRequest = 1
            });
            receiptFooter.Children.Add(bottomPanel);

            receipt.Children.Add(receiptFooter);

            receipt.Children.Add(new StackLayout
            {
                Padding = new Thickness(15, 0, 0, 0),
                BackgroundColor = Color.FromRgb(234, 234, 234),
                HeightRequest = 58
            });

            receipt.Children.Add(new StackLayout
            {
                Padding = new Thickness(10, 0),
                HeightRequest = 85
            });

            receiptScroll.Content = receipt;
            rootGrid.Children.Add(receiptScroll);

            Loader = new LoaderControl();
            Grid.SetRow(Loader, 0);
            Grid.SetRowSpan(Loader, 2);
            rootGrid.Children.Add(Loader);

            Content = rootGrid;
        }

        private static T StaticResource<T>(string key)
        {
            // A missing key throws KeyNotFoundException naming that key, and a value of another
            // type fails the cast.
            return (T)(Application.Current.Resources.TryGetValue(key, out var found) ? found : throw new System.Collections.Generic.KeyNotFoundException(key));
        }
    }
}
