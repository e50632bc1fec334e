/*
 * Builds the Xamarin.Forms data templates for checkout lists. One wraps BasketProductTemplate. The
 * other draws each slot time as a centered HH:mm label over a thin accent-colored underline.
 * Colors are looked up in the page's resources first, then in the application's.
 */
using RENBEMEX.DataTemplates;
using Xamarin.Forms;

namespace RENBEMEX.Views
{
    public partial class CheckoutCollection
    {
        private DataTemplate CreateBasketProductTemplate()
        {
            return new DataTemplate(() => new BasketProductTemplate());
        }

        private DataTemplate CreateSlotTimeTemplate()
        {
            return new DataTemplate
            (
                () =>
                {
                    var time = new Label
                    {
                        Padding = new Thickness(0, 8),
                        FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                        HorizontalTextAlignment = TextAlignment.Center,
                        TextColor = ResourceColor("Black")
                    };
                    // The "." path binds the whole item, so a DateTime item of 14:05 displays as
                    // "14:05".
                    time.SetBinding(Label.TextProperty, new Binding(".", stringFormat: "{0:HH:mm}"));

                    var line = new BoxView
                    {
                        Margin = new Thickness(8, 0),
                        HeightRequest = 1,
                        VerticalOptions = LayoutOptions.End,
                        Color = ResourceColor("Accent")
                    };

                    // With no rows or columns set, both views share one cell; LayoutOptions.End
                    // pins the 1-unit line under the text.
                    return new Grid
                    {
                        Children = { time, line }
                    };
                }
            );
        }

        /// <summary>
        /// A page-level key overrides an application one. A key missing from both throws
        /// KeyNotFoundException naming the key, and a non-Color value fails the cast.
        /// </summary>
        private Color ResourceColor(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return (Color)value;

            return (Color)(Application.Current.Resources.TryGetValue(key, out var found) ? found : throw new System.Collections.Generic.KeyNotFoundException(key));
        }
    }
}
