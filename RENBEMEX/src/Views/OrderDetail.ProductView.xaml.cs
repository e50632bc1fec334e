/*
 * Builds, in code, the display for one product in the order detail page: a header row with the
 * bound name and a quantity label, a bound price line, a list of extras, and a thin separator.
 * Fonts and colors come through GetResource, so each style key must exist in the page or
 * application resources. The bindings use property paths resolved against whatever BindingContext
 * the returned view receives.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Evvoto.Mobile.Core.XamarinForms.Views;
using Evvoto.Mobile.Core.ViewModel;
using I18NPortable;
using ReactiveUI;

namespace RENBEMEX.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OrderDetail : BaseView<OrderDetailViewModel>
    {
        public OrderDetail()
        {
            InitializeComponent();
            // InitializeComponent runs first, so the XAML-created elements exist before
            // SetupBindings is registered to run on activation.
            this.WhenActivated(SetupBindings);
        }

        /// <summary>
        /// Page-level resources win over application resources. A key missing from both makes the
        /// application lookup throw, and the casts at each call site throw if the stored value has
        /// another type.
        /// </summary>
        private object GetResource(string key)
        {
            // A page without its own resource dictionary skips straight to the application lookup.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            return Application.Current.Resources.TryGetValue(key, out var found) ? found : throw new System.Collections.Generic.KeyNotFoundException(key);
        }

        private View CreateProductView()
        {
            var productLayout = new StackLayout
            {
                Spacing = 0
            };

            var headerGrid = new Grid();
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            // The name column takes whatever width is left after the fixed 72-unit quantity
            // column; on a 360-wide screen the name gets 288.
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(72) });

            var nameLabel = new Label
            {
                Padding = new Thickness(16, 0, 0, 0),
                FontFamily = (string)GetResource("Medium"),
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                HeightRequest = 32,
                TextColor = (Color)GetResource("Black"),
                VerticalTextAlignment = TextAlignment.Center
            };
            // The 16-unit left padding is shared with the price label and the separator margin, so
            // all three line up.
            nameLabel.SetBinding(Label.TextProperty, "Name");
            headerGrid.Children.Add(nameLabel);

            var quantityLabel = new Label
            {
                FontFamily = (string)GetResource("Medium"),
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                HeightRequest = 32,
                Text = "1",
                TextColor = (Color)GetResource("Black"),
                VerticalTextAlignment = TextAlignment.Center
            };
            // Column 1 is the fixed 72-unit column, while the name label stays in the default
            // column 0.
            Grid.SetColumn(quantityLabel, 1);
            headerGrid.Children.Add(quantityLabel);

            productLayout.Children.Add(headerGrid);

            var priceLabel = new Label
            {
                Padding = new Thickness(16, 0, 0, 0),
                FontFamily = (string)GetResource("Medium"),
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                HeightRequest = 32,
                TextColor = (Color)GetResource("Black"),
                VerticalTextAlignment = TextAlignment.Center
            };
            priceLabel.SetBinding(Label.TextProperty, "OriginalPrice");
            productLayout.Children.Add(priceLabel);

            var extrasLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical
            };
            // BindableLayout makes one child per item in Extras from the template, and the
            // ShowExtras binding can hide the whole list.
            extrasLayout.SetBinding(BindableLayout.ItemsSourceProperty, "Extras");
            extrasLayout.SetBinding(VisualElement.IsVisibleProperty, "ShowExtras");
            BindableLayout.SetItemTemplate(extrasLayout, CreateExtraTemplate());
            productLayout.Children.Add(extrasLayout);

            // The 8-unit top margin leaves a gap between the last row and the one-unit line.
            var separator = new BoxView
            {
                Margin = new Thickness(16, 8, 0, 0),
                HeightRequest = 1,
                VerticalOptions = LayoutOptions.End,
                Color = Color.FromHex("#D8D8D8")
            };
            productLayout.Children.Add(separator);

            return productLayout;
        }
    }
}
