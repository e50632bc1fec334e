using Xamarin.Forms;
using Xamarin.Forms.Shapes;

namespace Evvoto.Mobile.Core.XamarinForms.Controls
{
    /// <summary>
    /// An icon image (a file name such as "ArrowRounded.png") of Size x Size, centred on a circle
    /// filled with FillColor and ringed with OutlineColor when those are set. Color is the tint the
    /// platform applies to the image; Xamarin.Forms' Image itself draws the file as it is.
    /// </summary>
    public class Icon : Grid
    {
        public static readonly BindableProperty SourceProperty = BindableProperty.Create(
            nameof(Source), typeof(string), typeof(Icon),
            propertyChanged: (b, o, n) => ((Icon)b)._image.Source = string.IsNullOrEmpty((string)n) ? null : Xamarin.Forms.ImageSource.FromFile((string)n));

        public static readonly BindableProperty ColorProperty = BindableProperty.Create(
            nameof(Color), typeof(Color), typeof(Icon), Color.Default);

        public static readonly BindableProperty SizeProperty = BindableProperty.Create(
            nameof(Size), typeof(double), typeof(Icon), 24d,
            propertyChanged: (b, o, n) => ((Icon)b).UpdateSize());

        public static readonly BindableProperty FillColorProperty = BindableProperty.Create(
            nameof(FillColor), typeof(Color), typeof(Icon), Color.Default,
            propertyChanged: (b, o, n) => ((Icon)b)._circle.Fill = Brush((Color)n));

        public static readonly BindableProperty OutlineColorProperty = BindableProperty.Create(
            nameof(OutlineColor), typeof(Color), typeof(Icon), Color.Default,
            propertyChanged: (b, o, n) => ((Icon)b)._circle.Stroke = Brush((Color)n));

        public static readonly BindableProperty OutlineWidthProperty = BindableProperty.Create(
            nameof(OutlineWidth), typeof(double), typeof(Icon), 1d,
            propertyChanged: (b, o, n) => ((Icon)b)._circle.StrokeThickness = (double)n);

        private readonly Ellipse _circle;
        private readonly Xamarin.Forms.Image _image;

        public Icon()
        {
            _circle = new Ellipse { StrokeThickness = OutlineWidth };
            _image = new Xamarin.Forms.Image { HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center };
            UpdateSize();
            Children.Add(_circle);
            Children.Add(_image);
        }

        public string Source
        {
            get { return (string)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }

        public Color Color
        {
            get { return (Color)GetValue(ColorProperty); }
            set { SetValue(ColorProperty, value); }
        }

        public double Size
        {
            get { return (double)GetValue(SizeProperty); }
            set { SetValue(SizeProperty, value); }
        }

        public Color FillColor
        {
            get { return (Color)GetValue(FillColorProperty); }
            set { SetValue(FillColorProperty, value); }
        }

        public Color OutlineColor
        {
            get { return (Color)GetValue(OutlineColorProperty); }
            set { SetValue(OutlineColorProperty, value); }
        }

        public double OutlineWidth
        {
            get { return (double)GetValue(OutlineWidthProperty); }
            set { SetValue(OutlineWidthProperty, value); }
        }

        private static Brush Brush(Color color)
        {
            return color == Color.Default ? null : new SolidColorBrush(color);
        }

        private void UpdateSize()
        {
            _image.WidthRequest = Size;
            _image.HeightRequest = Size;
        }
    }
}
