using Xamarin.Forms;

namespace Evvoto.Mobile.Core.XamarinForms.Controls
{
    /// <summary>
    /// A spinner in Color over the whole area (its BackgroundColor); shown while IsVisible.
    /// </summary>
    public class LoaderControl : Grid
    {
        public static readonly BindableProperty ColorProperty = BindableProperty.Create(
            nameof(Color), typeof(Color), typeof(LoaderControl), Color.Default,
            propertyChanged: (b, o, n) => ((LoaderControl)b)._spinner.Color = (Color)n);

        // Made before the base constructor runs: the app's implicit LoaderControl style (Color) can
        // be applied from there.
        private readonly ActivityIndicator _spinner = new ActivityIndicator
        {
            IsRunning = true,
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.Center
        };

        public LoaderControl()
        {
            Children.Add(_spinner);
        }

        public Color Color
        {
            get { return (Color)GetValue(ColorProperty); }
            set { SetValue(ColorProperty, value); }
        }
    }
}
