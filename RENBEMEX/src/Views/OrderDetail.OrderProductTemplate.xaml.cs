/*
 * Builds the order detail page's code-side setup: the constructor wires page controls to the view
 * model, and `CreateOrderProductTemplate` returns a `DataTemplate` that builds the row for one
 * ordered product. That row is a white grid showing the product name, a quantity, the price and a
 * list of extras, with a thin separator at the bottom. The template's bindings are path strings,
 * so they resolve against each item's binding context by property name.
 */
using Evvoto.Mobile.Core.Constants;
using Evvoto.Mobile.Core.Extensions;
using Evvoto.Mobile.Core.ViewModel;
using Evvoto.Mobile.Core.XamarinForms.Views;
using Evvoto.Mobile.JudoPay.ViewModel;
using OneSignalSDK.Xamarin.Core.Interfaces;
using ReactiveUI;
using Splat;
using System.Reactive.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RENBEMEX.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class OrderDetail : BaseView<OrderDetailViewModel>
	{
        public OrderDetail()
        {
            // The named controls used below are assigned by `InitializeComponent`, so it must run
            // first. `ViewModel` is dereferenced right after, so it must already be set here.
            InitializeComponent();

            OkButton.Command = ViewModel.CancelOrBackCommand;
            // This is a one-time assignment, not a binding, so later changes to `CenterLabelText`
            // do not update the title.
            Title = ViewModel.CenterLabelText;

            SideMenuBarButtonItem.Command = ViewModel.MenuCommand;
        }

        private DataTemplate CreateOrderProductTemplate()
        {
            // The factory runs once for each realized item, so every row gets its own controls and
            // bindings.
            return new DataTemplate(() =>
            {
                var layout = new StackLayout
                {
                    Spacing = 0
                };

                var grid = new Grid
                {
                    Padding = new Thickness(15, 14, 15, 0),
                    BackgroundColor = Color.White,
                    RowSpacing = 0,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                // The two fixed columns take 102 units and the single star column takes the rest.
                // For example, a 400-wide grid minus 30 padding leaves 370, which gives the name
                // column 268.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(7, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(56) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(46) });
                // Rows are 35, 25, 18, auto and 1 high. No child shown here is placed in row 2, so
                // it acts as an 18-unit gap.
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(35) });
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(25) });
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(18) });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1) });

                var nameLabel = new Label
                {
                    FontSize = 16,
                    TextColor = Color.Black,
                    VerticalTextAlignment = TextAlignment.Center
                };
                // The name label has no row or column set, so it sits in row 0, column 0.
                nameLabel.SetBinding(Label.TextProperty, nameof(OrderDetailProductViewModel.Name));
                grid.Children.Add(nameLabel);

                // The quantity is fixed text and is not bound to the item.
                var quantityLabel = new Label
                {
                    Text = "1",
                    VerticalTextAlignment = TextAlignment.Center
                };
                Grid.SetColumn(quantityLabel, 1);
                grid.Children.Add(quantityLabel);

                var priceLabel = new Label
                {
                    FontSize = 15
                };
                Grid.SetRow(priceLabel, 1);
                // The price spans all three columns.
                Grid.SetColumnSpan(priceLabel, 3);
                priceLabel.SetBinding(Label.TextProperty, nameof(OrderDetailProductViewModel.OriginalPrice));
                grid.Children.Add(priceLabel);

                var extrasLayout = new StackLayout
                {
                    Orientation = StackOrientation.Vertical
                };
                Grid.SetRow(extrasLayout, 3);
                // The extras span only the first two columns.
                Grid.SetColumnSpan(extrasLayout, 2);
                extrasLayout.SetBinding(BindableLayout.ItemsSourceProperty, nameof(OrderDetailProductViewModel.Extras));
                extrasLayout.SetBinding(VisualElement.IsVisibleProperty, nameof(OrderDetailProductViewModel.ShowExtras));
                // Each extra gets its view from `CreateProductExtraView`.
                BindableLayout.SetItemTemplate(extrasLayout, new DataTemplate(CreateProductExtraView));
                grid.Children.Add(extrasLayout);

                var separator = new BoxView
                {
                    Margin = new Thickness(15, 0, 0, 0),
                    BackgroundColor = Color.FromHex("#D8D8D8"),
                    HeightRequest = 1,
                    VerticalOptions = LayoutOptions.End
                };
                // The separator spans no extra columns and is inset 15 units from the left.
                Grid.SetRow(separator, 4);
                grid.Children.Add(separator);

                layout.Children.Add(grid);
                return layout;
            });
        }
    }
}
