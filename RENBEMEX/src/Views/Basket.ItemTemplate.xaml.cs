/*
 * Builds the view used for each basket item: a white three-row grid whose labels bind Name,
 * Quantity, Price and Extras on the item, plus a close icon and a separator line. The template
 * calls CreateBasketItemView to build a new grid for each item. A transparent 56 by 56 tap area at
 * the top right is bound to RemoveItem on the nearest ancestor binding context of type
 * BasketViewModel and passes the item itself, so a tap over the icon asks the page's view model to
 * remove that item.
 */
using Evvoto.Mobile.Core;
using Evvoto.Mobile.Core.ViewModel;
using Evvoto.Mobile.Core.XamarinForms.Controls;
using Evvoto.Mobile.Core.XamarinForms.Views;
using ReactiveUI;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using IconControl = Evvoto.Mobile.Core.XamarinForms.Controls.Icon;

namespace RENBEMEX.Views
{
    public partial class Basket : BaseView<BasketViewModel>
    {
        private static DataTemplate CreateBasketItemTemplate()
        {
            // The factory overload calls CreateBasketItemView for every item shown, so rows never
            // share controls.
            return new DataTemplate(CreateBasketItemView);
        }

        private static object CreateBasketItemView()
        {
            var itemGrid = new Grid
            {
                BackgroundColor = Color.White,
                RowSpacing = 0
            };
            // Rows 0 and 1 are fixed at 36 each, for name with quantity and for price; row 2 grows
            // to fit the extras text.
            itemGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(36) });
            itemGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(36) });
            itemGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            var nameLabel = new Label
            {
                Padding = new Thickness(16, 0, 0, 0),
                TextColor = Color.Black,
                VerticalTextAlignment = TextAlignment.Center
            };
            nameLabel.SetBinding(Label.TextProperty, "Name");
            // With no Grid.SetRow call this label stays in row 0, which it shares with the
            // quantity label.
            itemGrid.Children.Add(nameLabel);

            // The 72 right padding keeps the quantity text clear of the close icon at the right
            // end of row 0.
            var quantityLabel = new Label
            {
                Padding = new Thickness(0, 0, 72, 0),
                HorizontalTextAlignment = TextAlignment.End,
                VerticalTextAlignment = TextAlignment.Center
            };
            Grid.SetRow(quantityLabel, 0);
            quantityLabel.SetBinding(Label.TextProperty, "Quantity");
            itemGrid.Children.Add(quantityLabel);

            var priceLabel = new Label
            {
                Padding = new Thickness(16, 0, 0, 0),
                TextColor = Color.Black,
                VerticalTextAlignment = TextAlignment.Center
            };
            Grid.SetRow(priceLabel, 1);
            priceLabel.SetBinding(Label.TextProperty, "Price");
            itemGrid.Children.Add(priceLabel);

            var closeIcon = new IconControl
            {
                HorizontalOptions = LayoutOptions.End,
                TranslationX = -6,
                TranslationY = 6
            };
            Grid.SetRow(closeIcon, 0);
            closeIcon.SetValue(IconControl.SizeProperty, 28d);
            closeIcon.SetValue(IconControl.SourceProperty, Icons.CloseOutlined);
            // As a dynamic resource, the icon color follows the "Black" resource if that resource
            // changes at run time.
            closeIcon.SetDynamicResource(IconControl.ColorProperty, "Black");
            itemGrid.Children.Add(closeIcon);

            // The bottom margin of 8 keeps the text above the separator, which is drawn at the
            // bottom of the same row.
            var extrasLabel = new Label
            {
                Margin = new Thickness(0, 0, 0, 8),
                Padding = new Thickness(16, 0, 0, 0),
                TextColor = Color.Black,
                VerticalTextAlignment = TextAlignment.Center
            };
            Grid.SetRow(extrasLabel, 2);
            extrasLabel.SetBinding(Label.TextProperty, "Extras");
            itemGrid.Children.Add(extrasLabel);

            var separator = new BoxView
            {
                Margin = new Thickness(16, 0, 0, 0),
                HeightRequest = 1,
                VerticalOptions = LayoutOptions.End,
                Color = Color.FromRgb(234, 234, 234)
            };
            Grid.SetRow(separator, 2);
            itemGrid.Children.Add(separator);

            // Added after the icon, this grid lies on top of it and takes taps there. It spans all
            // three rows, but its height of 56 is anchored to the top, so it covers 56 of the 72
            // units in rows 0 and 1.
            var removeArea = new Grid
            {
                HeightRequest = 56,
                WidthRequest = 56,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Start
            };
            Grid.SetRow(removeArea, 0);
            Grid.SetRowSpan(removeArea, 3);

            var tapRemoveItem = new TapGestureRecognizer { StyleId = "TapRemoveItem" };
            // The item's binding context is the basket item, so the command has to be looked up on
            // the ancestor whose binding context is a BasketViewModel.
            tapRemoveItem.SetBinding(
                TapGestureRecognizer.CommandProperty,
                new Binding("RemoveItem", source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(BasketViewModel))));
            // The "." path passes the bound basket item itself as the command parameter.
            tapRemoveItem.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
            removeArea.GestureRecognizers.Add(tapRemoveItem);
            itemGrid.Children.Add(removeArea);

            return itemGrid;
        }
    }
}
