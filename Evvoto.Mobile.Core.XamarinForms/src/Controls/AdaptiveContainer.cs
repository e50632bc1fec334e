using Xamarin.Forms;

namespace Evvoto.Mobile.Core.XamarinForms.Controls
{
    /// <summary>
    /// Shows the DataTemplate's content, sized as shares of the screen width:
    /// WidthDisplayPercentage for its width and HeightDisplayPercentage for its height.
    /// </summary>
    public class AdaptiveContainer : ContentView
    {
        public static readonly BindableProperty DataTemplateProperty = BindableProperty.Create(
            nameof(DataTemplate), typeof(DataTemplate), typeof(AdaptiveContainer),
            propertyChanged: (b, o, n) => ((AdaptiveContainer)b).Content = (View)((DataTemplate)n)?.CreateContent());

        public static readonly BindableProperty WidthDisplayPercentageProperty = BindableProperty.Create(
            nameof(WidthDisplayPercentage), typeof(double), typeof(AdaptiveContainer), 0d,
            propertyChanged: (b, o, n) => ((AdaptiveContainer)b).WidthRequest = DisplayPercentageExtension.ScreenWidth * (double)n);

        public static readonly BindableProperty HeightDisplayPercentageProperty = BindableProperty.Create(
            nameof(HeightDisplayPercentage), typeof(double), typeof(AdaptiveContainer), 0d,
            propertyChanged: (b, o, n) => ((AdaptiveContainer)b).HeightRequest = DisplayPercentageExtension.ScreenWidth * (double)n);

        public DataTemplate DataTemplate
        {
            get { return (DataTemplate)GetValue(DataTemplateProperty); }
            set { SetValue(DataTemplateProperty, value); }
        }

        public double WidthDisplayPercentage
        {
            get { return (double)GetValue(WidthDisplayPercentageProperty); }
            set { SetValue(WidthDisplayPercentageProperty, value); }
        }

        public double HeightDisplayPercentage
        {
            get { return (double)GetValue(HeightDisplayPercentageProperty); }
            set { SetValue(HeightDisplayPercentageProperty, value); }
        }
    }
}
