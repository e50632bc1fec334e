using Xamarin.Forms;
using Xamarin.Forms.Shapes;

namespace Evvoto.Mobile.Core.XamarinForms.Controls
{
    /// <summary>
    /// A circle filled with MainColor and ringed with BorderColor (BorderWidth wide), holding the
    /// DataTemplate's content, which takes the container's BindingContext.
    /// </summary>
    public class LoyaltyContainer : Grid
    {
        public static readonly BindableProperty DataTemplateProperty = BindableProperty.Create(
            nameof(DataTemplate), typeof(DataTemplate), typeof(LoyaltyContainer),
            propertyChanged: (b, o, n) => ((LoyaltyContainer)b).UpdateContent());

        public static readonly BindableProperty MainColorProperty = BindableProperty.Create(
            nameof(MainColor), typeof(Color), typeof(LoyaltyContainer), Color.Default,
            propertyChanged: (b, o, n) => ((LoyaltyContainer)b)._circle.Fill = new SolidColorBrush((Color)n));

        public static readonly BindableProperty BorderColorProperty = BindableProperty.Create(
            nameof(BorderColor), typeof(Color), typeof(LoyaltyContainer), Color.Default,
            propertyChanged: (b, o, n) => ((LoyaltyContainer)b)._circle.Stroke = new SolidColorBrush((Color)n));

        public static readonly BindableProperty BorderWidthProperty = BindableProperty.Create(
            nameof(BorderWidth), typeof(double), typeof(LoyaltyContainer), 0d,
            propertyChanged: (b, o, n) => ((LoyaltyContainer)b)._circle.StrokeThickness = (double)n);

        private readonly Ellipse _circle;
        private View _content;

        public LoyaltyContainer()
        {
            _circle = new Ellipse();
            Children.Add(_circle);
        }

        public DataTemplate DataTemplate
        {
            get { return (DataTemplate)GetValue(DataTemplateProperty); }
            set { SetValue(DataTemplateProperty, value); }
        }

        public Color MainColor
        {
            get { return (Color)GetValue(MainColorProperty); }
            set { SetValue(MainColorProperty, value); }
        }

        public Color BorderColor
        {
            get { return (Color)GetValue(BorderColorProperty); }
            set { SetValue(BorderColorProperty, value); }
        }

        public double BorderWidth
        {
            get { return (double)GetValue(BorderWidthProperty); }
            set { SetValue(BorderWidthProperty, value); }
        }

        private void UpdateContent()
        {
            if (_content != null)
            {
                Children.Remove(_content);
            }

            _content = (View)DataTemplate?.CreateContent();
            if (_content != null)
            {
                Children.Add(_content);
            }
        }
    }
}
