using Evvoto.Mobile.Core.ViewModel;
using Xamarin.Forms;

namespace Evvoto.Mobile.Core.XamarinForms.Controls
{
    /// <summary>
    /// A tick box icon (Icons.CheckBoxMarked in CheckedStyle, else Icons.CheckBoxEmpty in
    /// UncheckedStyle) beside the ViewModel's Text; a tap toggles ViewModel.IsChecked. The
    /// control's BindingContext is its ViewModel. TickColor is kept for the platform: the tick is
    /// drawn by the icon image.
    /// </summary>
    public class CheckBoxWithText : StackLayout
    {
        public static readonly BindableProperty ViewModelProperty = BindableProperty.Create(
            nameof(ViewModel), typeof(CheckboxWithTextViewModel), typeof(CheckBoxWithText),
            propertyChanged: (b, o, n) => ((CheckBoxWithText)b).BindingContext = n);

        public static readonly BindableProperty CheckedStyleProperty = BindableProperty.Create(
            nameof(CheckedStyle), typeof(Style), typeof(CheckBoxWithText),
            propertyChanged: (b, o, n) => ((CheckBoxWithText)b).UpdateTick());

        public static readonly BindableProperty UncheckedStyleProperty = BindableProperty.Create(
            nameof(UncheckedStyle), typeof(Style), typeof(CheckBoxWithText),
            propertyChanged: (b, o, n) => ((CheckBoxWithText)b).UpdateTick());

        public static readonly BindableProperty TextStyleProperty = BindableProperty.Create(
            nameof(TextStyle), typeof(Style), typeof(CheckBoxWithText),
            propertyChanged: (b, o, n) => ((CheckBoxWithText)b)._text.Style = (Style)n);

        public static readonly BindableProperty TickColorProperty = BindableProperty.Create(
            nameof(TickColor), typeof(Color), typeof(CheckBoxWithText), Color.Default);

        /// <summary>
        /// ViewModel.IsChecked, read to choose the icon.
        /// </summary>
        private static readonly BindableProperty IsCheckedProperty = BindableProperty.Create(
            "IsChecked", typeof(bool), typeof(CheckBoxWithText), false,
            propertyChanged: (b, o, n) => ((CheckBoxWithText)b).UpdateTick());

        private readonly Icon _tick;
        private readonly Label _text;

        public CheckBoxWithText()
        {
            Orientation = StackOrientation.Horizontal;

            // No ViewModel yet: a context of its own keeps the page's view model out of the
            // bindings below.
            BindingContext = null;

            _tick = new Icon { VerticalOptions = LayoutOptions.Center };
            _text = new Label();
            _text.SetBinding(Label.TextProperty, nameof(CheckboxWithTextViewModel.Text));
            this.SetBinding(IsCheckedProperty, nameof(CheckboxWithTextViewModel.IsChecked));
            UpdateTick();

            var tap = new TapGestureRecognizer();
            tap.Tapped += (s, e) =>
            {
                if (ViewModel != null)
                {
                    ViewModel.IsChecked = !ViewModel.IsChecked;
                }
            };
            GestureRecognizers.Add(tap);

            Children.Add(_tick);
            Children.Add(_text);
        }

        public CheckboxWithTextViewModel ViewModel
        {
            get { return (CheckboxWithTextViewModel)GetValue(ViewModelProperty); }
            set { SetValue(ViewModelProperty, value); }
        }

        public Style CheckedStyle
        {
            get { return (Style)GetValue(CheckedStyleProperty); }
            set { SetValue(CheckedStyleProperty, value); }
        }

        public Style UncheckedStyle
        {
            get { return (Style)GetValue(UncheckedStyleProperty); }
            set { SetValue(UncheckedStyleProperty, value); }
        }

        public Style TextStyle
        {
            get { return (Style)GetValue(TextStyleProperty); }
            set { SetValue(TextStyleProperty, value); }
        }

        public Color TickColor
        {
            get { return (Color)GetValue(TickColorProperty); }
            set { SetValue(TickColorProperty, value); }
        }

        private void UpdateTick()
        {
            var isChecked = (bool)GetValue(IsCheckedProperty);
            _tick.Style = isChecked ? CheckedStyle : UncheckedStyle;
            _tick.Source = isChecked ? Icons.CheckBoxMarked : Icons.CheckBoxEmpty;
        }
    }
}
