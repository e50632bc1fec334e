using System.Windows.Input;
using Evvoto.Mobile.Core.ViewModel;
using Xamarin.Forms;

namespace Evvoto.Mobile.Core.XamarinForms.Controls
{
    /// <summary>
    /// A pin icon (IconStyle, else Icons.PushPin) beside the ViewModel's Selected location
    /// (LabelStyle); a tap executes Command. The control's BindingContext is its ViewModel.
    /// </summary>
    public class LocationControl : StackLayout
    {
        public static readonly BindableProperty ViewModelProperty = BindableProperty.Create(
            nameof(ViewModel), typeof(LocationControlViewModel), typeof(LocationControl),
            propertyChanged: (b, o, n) => ((LocationControl)b).BindingContext = n);

        public static readonly BindableProperty CommandProperty = BindableProperty.Create(
            nameof(Command), typeof(ICommand), typeof(LocationControl));

        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(
            nameof(CommandParameter), typeof(object), typeof(LocationControl));

        public static readonly BindableProperty IconStyleProperty = BindableProperty.Create(
            nameof(IconStyle), typeof(Style), typeof(LocationControl),
            propertyChanged: (b, o, n) => ((LocationControl)b)._icon.Style = (Style)n);

        public static readonly BindableProperty LabelStyleProperty = BindableProperty.Create(
            nameof(LabelStyle), typeof(Style), typeof(LocationControl),
            propertyChanged: (b, o, n) => ((LocationControl)b)._label.Style = (Style)n);

        /// <summary>
        /// The icon's style until IconStyle is set: the pin.
        /// </summary>
        private static readonly Style PinStyle = new Style(typeof(Icon))
        {
            Setters = { new Setter { Property = Icon.SourceProperty, Value = Icons.PushPin } }
        };

        private readonly Icon _icon;
        private readonly Label _label;

        public LocationControl()
        {
            Orientation = StackOrientation.Horizontal;

            // No ViewModel yet: a context of its own keeps the page's view model out of the
            // binding below.
            BindingContext = null;

            _icon = new Icon { Style = PinStyle };
            _label = new Label();
            _label.SetBinding(Label.TextProperty, nameof(LocationControlViewModel.Selected));

            var tap = new TapGestureRecognizer();
            tap.Tapped += (s, e) =>
            {
                if (Command != null && Command.CanExecute(CommandParameter))
                {
                    Command.Execute(CommandParameter);
                }
            };
            GestureRecognizers.Add(tap);

            Children.Add(_icon);
            Children.Add(_label);
        }

        public LocationControlViewModel ViewModel
        {
            get { return (LocationControlViewModel)GetValue(ViewModelProperty); }
            set { SetValue(ViewModelProperty, value); }
        }

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public object CommandParameter
        {
            get { return GetValue(CommandParameterProperty); }
            set { SetValue(CommandParameterProperty, value); }
        }

        public Style IconStyle
        {
            get { return (Style)GetValue(IconStyleProperty); }
            set { SetValue(IconStyleProperty, value); }
        }

        public Style LabelStyle
        {
            get { return (Style)GetValue(LabelStyleProperty); }
            set { SetValue(LabelStyleProperty, value); }
        }
    }
}
