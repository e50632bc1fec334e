/*
 * Builds, in code, the data templates for menu categories, opening-time days and preferred times;
 * each template creates a fresh view per item and binds it to that item. Colors are looked up
 * through GetColorResource when a template creates a view, not when the template is made, so the
 * keys must resolve by then.
 */
using Evvoto.Mobile.Core.XamarinForms.Views;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Internals;
using I18NPortable;
using Evvoto.Mobile.Builder;
using Evvoto.Mobile.Core;
using Evvoto.Mobile.Core.ViewModel;

namespace RENBEMEX.Views
{
    public partial class TabOurMenu : BaseView<TabOurMenuPreferredTimeMultiSelectorViewModel>
    {
        private DataTemplate CreateCategoryTemplate()
        {
            // The lambda runs once for each item shown, so every item gets its own label instance.
            return new DataTemplate(() =>
            {
                var descriptionLabel = new Label
                {
                    Padding = new Thickness(16, 0),
                    TextColor = GetColorResource("Black"),
                    VerticalTextAlignment = TextAlignment.Center
                };
                descriptionLabel.SetBinding(Label.TextProperty, nameof(MenuCategoryViewModel.Description));
                return descriptionLabel;
            });
        }

        private DataTemplate CreateOpeningTimeDayTemplate()
        {
            return new DataTemplate(() =>
            {
                var formattedText = new FormattedString();

                // The bullet and the space are fixed text; only the day and time spans are bound,
                // so "Mon" and "09:00" render as "• Mon 09:00".
                formattedText.Spans.Add(new Span { Text = "• " });

                var daySpan = new Span();
                daySpan.SetBinding(Span.TextProperty, nameof(OpeningTimeDay.DayOfWeek));
                formattedText.Spans.Add(daySpan);

                formattedText.Spans.Add(new Span { Text = " " });

                var timeSpan = new Span();
                timeSpan.SetBinding(Span.TextProperty, nameof(OpeningTimeDay.OpeningTime));
                formattedText.Spans.Add(timeSpan);

                return new Label
                {
                    FontSize = 16,
                    FormattedText = formattedText
                };
            });
        }

        private DataTemplate CreatePreferredTimeTemplate()
        {
            return new DataTemplate(() =>
            {
                var grid = new Grid();

                var timeLabel = new Label
                {
                    Padding = new Thickness(0, 8),
                    FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                    HorizontalTextAlignment = TextAlignment.Center,
                    TextColor = GetColorResource("Black")
                };
                // The "." path binds the item itself, and the HH:mm format renders a 24-hour time,
                // so an item at 14:05 shows "14:05".
                timeLabel.SetBinding(Label.TextProperty, new Binding(".", stringFormat: "{0:HH:mm}"));
                grid.Children.Add(timeLabel);

                // The divider shares the label's single grid cell; End pins the 1-unit line to the
                // bottom edge under the time text.
                var divider = new BoxView
                {
                    Margin = new Thickness(8, 0),
                    HeightRequest = 1,
                    VerticalOptions = LayoutOptions.End,
                    Color = GetColorResource("Accent")
                };
                grid.Children.Add(divider);

                return grid;
            });
        }

        private Color GetColorResource(string key)
        {
            // The page's own resources are checked first, so a key defined there overrides the
            // application-level one.
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                return (Color)value;
            }

            // If neither dictionary has the key, a KeyNotFoundException naming it is thrown; a
            // non-Color value fails the cast instead.
            return (Color)(Application.Current.Resources.TryGetValue(key, out var found) ? found : throw new System.Collections.Generic.KeyNotFoundException(key));
        }
    }
}
