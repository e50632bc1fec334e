using System;
using Xamarin.Forms;
using Xamarin.Forms.Shapes;

namespace Evvoto.Mobile.Core.XamarinForms.Controls
{
    /// <summary>
    /// A progress ring: a full ring in BehindColor, an arc in FrontColor for FromCount out of
    /// ToCount (clockwise from the top), both RingWidth wide, and "FromCount/ToCount" inside.
    /// </summary>
    public class OfferProgress : Grid
    {
        public static readonly BindableProperty FromCountProperty = BindableProperty.Create(
            nameof(FromCount), typeof(int), typeof(OfferProgress), 0,
            propertyChanged: (b, o, n) => ((OfferProgress)b).Update());

        public static readonly BindableProperty ToCountProperty = BindableProperty.Create(
            nameof(ToCount), typeof(int), typeof(OfferProgress), 0,
            propertyChanged: (b, o, n) => ((OfferProgress)b).Update());

        public static readonly BindableProperty BehindColorProperty = BindableProperty.Create(
            nameof(BehindColor), typeof(Color), typeof(OfferProgress), Color.LightGray,
            propertyChanged: (b, o, n) => ((OfferProgress)b)._ring.Stroke = new SolidColorBrush((Color)n));

        public static readonly BindableProperty FrontColorProperty = BindableProperty.Create(
            nameof(FrontColor), typeof(Color), typeof(OfferProgress), Color.Black,
            propertyChanged: (b, o, n) => ((OfferProgress)b)._arc.Stroke = new SolidColorBrush((Color)n));

        public static readonly BindableProperty RingWidthProperty = BindableProperty.Create(
            nameof(RingWidth), typeof(double), typeof(OfferProgress), 3d,
            propertyChanged: (b, o, n) => ((OfferProgress)b).Update());

        private readonly Ellipse _ring;
        private readonly Path _arc;
        private readonly Label _count;

        public OfferProgress()
        {
            WidthRequest = 48;
            HeightRequest = 48;

            _ring = new Ellipse { Stroke = new SolidColorBrush(BehindColor) };
            _arc = new Path { Stroke = new SolidColorBrush(FrontColor) };
            _count = new Label
            {
                FontSize = 12,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };

            Children.Add(_ring);
            Children.Add(_arc);
            Children.Add(_count);
            Update();
        }

        public int FromCount
        {
            get { return (int)GetValue(FromCountProperty); }
            set { SetValue(FromCountProperty, value); }
        }

        public int ToCount
        {
            get { return (int)GetValue(ToCountProperty); }
            set { SetValue(ToCountProperty, value); }
        }

        public Color BehindColor
        {
            get { return (Color)GetValue(BehindColorProperty); }
            set { SetValue(BehindColorProperty, value); }
        }

        public Color FrontColor
        {
            get { return (Color)GetValue(FrontColorProperty); }
            set { SetValue(FrontColorProperty, value); }
        }

        public double RingWidth
        {
            get { return (double)GetValue(RingWidthProperty); }
            set { SetValue(RingWidthProperty, value); }
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            Update();
        }

        private void Update()
        {
            _count.Text = $"{FromCount}/{ToCount}";
            _ring.StrokeThickness = RingWidth;
            _arc.StrokeThickness = RingWidth;

            // The arc is drawn once the ring has a size.
            var size = Math.Min(Width, Height);
            var radius = (size - RingWidth) / 2;
            var share = ToCount > 0 ? Math.Min(1d, Math.Max(0d, (double)FromCount / ToCount)) : 0d;
            if (radius <= 0 || share <= 0)
            {
                _arc.Data = null;
                return;
            }

            var centre = size / 2;
            if (share >= 1)
            {
                _arc.Data = new EllipseGeometry(new Point(centre, centre), radius, radius);
                return;
            }

            var angle = share * 2 * Math.PI;
            var figure = new PathFigure { StartPoint = new Point(centre, centre - radius) };
            figure.Segments.Add(new ArcSegment(
                new Point(centre + radius * Math.Sin(angle), centre - radius * Math.Cos(angle)),
                new Size(radius, radius),
                0,
                SweepDirection.Clockwise,
                share > 0.5));
            _arc.Data = new PathGeometry { Figures = { figure } };
        }
    }
}
