using Xamarin.Forms;

namespace Evvoto.Mobile.Core.XamarinForms.Controls.Border
{
    /// <summary>
    /// A rounded outline: a rectangle stroked in Color, BorderWidth wide, with corners of
    /// CornerRadius, over a clear background.
    /// </summary>
    public class Border : Grid
    {
        public static readonly BindableProperty ColorProperty = BindableProperty.Create(
            nameof(Color), typeof(Color), typeof(Border), Color.Default,
            propertyChanged: (b, o, n) => ((Border)b)._outline.Stroke = new SolidColorBrush((Color)n));

        public static readonly BindableProperty BorderWidthProperty = BindableProperty.Create(
            nameof(BorderWidth), typeof(double), typeof(Border), 1d,
            propertyChanged: (b, o, n) => ((Border)b)._outline.StrokeThickness = (double)n);

        public static readonly BindableProperty CornerRadiusProperty = BindableProperty.Create(
            nameof(CornerRadius), typeof(double), typeof(Border), 0d,
            propertyChanged: (b, o, n) =>
            {
                var outline = ((Border)b)._outline;
                outline.RadiusX = (double)n;
                outline.RadiusY = (double)n;
            });

        private readonly Xamarin.Forms.Shapes.Rectangle _outline;

        public Border()
        {
            _outline = new Xamarin.Forms.Shapes.Rectangle { StrokeThickness = BorderWidth };
            Children.Add(_outline);
        }

        public Color Color
        {
            get { return (Color)GetValue(ColorProperty); }
            set { SetValue(ColorProperty, value); }
        }

        public double BorderWidth
        {
            get { return (double)GetValue(BorderWidthProperty); }
            set { SetValue(BorderWidthProperty, value); }
        }

        public double CornerRadius
        {
            get { return (double)GetValue(CornerRadiusProperty); }
            set { SetValue(CornerRadiusProperty, value); }
        }
    }
}
