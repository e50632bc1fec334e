using Xamarin.Forms;

namespace Evvoto.Mobile.Core.XamarinForms.Controls
{
    /// <summary>
    /// A round option: "(o)" when IsChecked, "( )" otherwise, in Color; a tap checks it (the view
    /// model unchecks the other options of its group).
    /// </summary>
    public class RadioButton : StackLayout
    {
        public static readonly BindableProperty IsCheckedProperty = BindableProperty.Create(
            nameof(IsChecked), typeof(bool), typeof(RadioButton), false, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((RadioButton)b).UpdateMark());

        public static readonly BindableProperty ColorProperty = BindableProperty.Create(
            nameof(Color), typeof(Color), typeof(RadioButton), Color.Default,
            propertyChanged: (b, o, n) => ((RadioButton)b)._mark.TextColor = (Color)n);

        private readonly Label _mark;

        public RadioButton()
        {
            _mark = new Label { HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center };
            UpdateMark();
            Children.Add(_mark);

            var tap = new TapGestureRecognizer();
            tap.Tapped += (s, e) => IsChecked = true;
            GestureRecognizers.Add(tap);
        }

        public bool IsChecked
        {
            get { return (bool)GetValue(IsCheckedProperty); }
            set { SetValue(IsCheckedProperty, value); }
        }

        public Color Color
        {
            get { return (Color)GetValue(ColorProperty); }
            set { SetValue(ColorProperty, value); }
        }

        private void UpdateMark()
        {
            _mark.Text = IsChecked ? "(o)" : "( )";
        }
    }
}
