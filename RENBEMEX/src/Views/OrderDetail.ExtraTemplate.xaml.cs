/*
 * Builds in code the row template for a product's extras in the order detail view: a grid with the
 * extra's name on the left and its price on the right.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Evvoto.Mobile.Core.XamarinForms.Views;
using Evvoto.Mobile.Core.ViewModel;

namespace RENBEMEX.Views
{
    public partial class OrderDetail : BaseView<OrderDetailViewModel>
    {
        private static DataTemplate CreateExtraTemplate()
        {
            // The factory runs once for each rendered item, so every row gets its own grid and
            // labels, bound by property name to that item.
            return new DataTemplate(() =>
            {
                var grid = new Grid();
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                // The star column takes the leftover width, and the price column stays fixed at 72
                // units.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(72) });

                var nameLabel = new Label
                {
                    Padding = new Thickness(16, 0, 0, 0),
                    FontAttributes = FontAttributes.None,
                    FontSize = 14,
                    TextColor = Color.FromHex("#2D2D2D")
                };
                // No column is set, so the name label sits in column 0.
                nameLabel.SetBinding(Label.TextProperty, nameof(OrderDetailProductExtra.Name));
                grid.Children.Add(nameLabel);

                var priceLabel = new Label
                {
                    FontAttributes = FontAttributes.None,
                    FontSize = 14,
                    TextColor = Color.FromHex("#2D2D2D")
                };
                Grid.SetColumn(priceLabel, 1);
                // When ShowPrice is false, the price is hidden but its 72-unit column stays
                // reserved.
                priceLabel.SetBinding(VisualElement.IsVisibleProperty, nameof(OrderDetailProductExtra.ShowPrice));
                priceLabel.SetBinding(Label.TextProperty, nameof(OrderDetailProductExtra.PriceValue));
                grid.Children.Add(priceLabel);

                return grid;
            });
        }
    }
}
