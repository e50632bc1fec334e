using Xamarin.Forms;

namespace Evvoto.Mobile.Core.XamarinForms.Controls
{
    /// <summary>
    /// A shadow strip: a vertical gradient from StartColor to EndColor. Division and Sigma (the
    /// platform's blur) are kept for the platform; the gradient is drawn without them.
    /// </summary>
    public class PageShadow : BoxView
    {
        public static readonly BindableProperty StartColorProperty = BindableProperty.Create(
            nameof(StartColor), typeof(Color), typeof(PageShadow), Color.Default,
            propertyChanged: (b, o, n) => ((PageShadow)b).UpdateGradient());

        public static readonly BindableProperty EndColorProperty = BindableProperty.Create(
            nameof(EndColor), typeof(Color), typeof(PageShadow), Color.Default,
            propertyChanged: (b, o, n) => ((PageShadow)b).UpdateGradient());

        public static readonly BindableProperty DivisionProperty = BindableProperty.Create(
            nameof(Division), typeof(float), typeof(PageShadow), 0f);

        public static readonly BindableProperty SigmaProperty = BindableProperty.Create(
            nameof(Sigma), typeof(float), typeof(PageShadow), 0f);

        public Color StartColor
        {
            get { return (Color)GetValue(StartColorProperty); }
            set { SetValue(StartColorProperty, value); }
        }

        public Color EndColor
        {
            get { return (Color)GetValue(EndColorProperty); }
            set { SetValue(EndColorProperty, value); }
        }

        public float Division
        {
            get { return (float)GetValue(DivisionProperty); }
            set { SetValue(DivisionProperty, value); }
        }

        public float Sigma
        {
            get { return (float)GetValue(SigmaProperty); }
            set { SetValue(SigmaProperty, value); }
        }

        private void UpdateGradient()
        {
            Background = new LinearGradientBrush(
                new GradientStopCollection
                {
                    new GradientStop(StartColor, 0f),
                    new GradientStop(EndColor, 1f)
                },
                new Point(0, 0),
                new Point(0, 1));
        }
    }
}
