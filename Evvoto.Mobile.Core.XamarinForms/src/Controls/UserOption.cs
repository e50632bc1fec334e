using System.Windows.Input;
using Xamarin.Forms;

namespace Evvoto.Mobile.Core.XamarinForms.Controls
{
    /// <summary>
    /// A menu row: Icon, Title (TextStyle) and an arrow in ArrowColor; a tap executes Command.
    /// </summary>
    public class UserOption : StackLayout
    {
        public static readonly BindableProperty TitleProperty = BindableProperty.Create(
            nameof(Title), typeof(string), typeof(UserOption),
            propertyChanged: (b, o, n) => ((UserOption)b)._title.Text = (string)n);

        public static readonly BindableProperty IconProperty = BindableProperty.Create(
            nameof(Icon), typeof(string), typeof(UserOption),
            propertyChanged: (b, o, n) => ((UserOption)b)._icon.Source = (string)n);

        public static readonly BindableProperty ArrowColorProperty = BindableProperty.Create(
            nameof(ArrowColor), typeof(Color), typeof(UserOption), Color.Default,
            propertyChanged: (b, o, n) => ((UserOption)b)._arrow.Color = (Color)n);

        public static readonly BindableProperty TextStyleProperty = BindableProperty.Create(
            nameof(TextStyle), typeof(Style), typeof(UserOption),
            propertyChanged: (b, o, n) => ((UserOption)b)._title.Style = (Style)n);

        public static readonly BindableProperty CommandProperty = BindableProperty.Create(
            nameof(Command), typeof(ICommand), typeof(UserOption));

        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(
            nameof(CommandParameter), typeof(object), typeof(UserOption));

        private readonly Icon _icon;
        private readonly Label _title;
        private readonly Icon _arrow;

        public UserOption()
        {
            Orientation = StackOrientation.Horizontal;
            Padding = new Thickness(16, 0);

            _icon = new Icon { VerticalOptions = LayoutOptions.Center };
            _title = new Label { HorizontalOptions = LayoutOptions.FillAndExpand };
            _arrow = new Icon { Source = Icons.Arrow, VerticalOptions = LayoutOptions.Center };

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
            Children.Add(_title);
            Children.Add(_arrow);
        }

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        /// <summary>
        /// File name of the icon, as in Evvoto.Mobile.Core.Icons.
        /// </summary>
        public string Icon
        {
            get { return (string)GetValue(IconProperty); }
            set { SetValue(IconProperty, value); }
        }

        public Color ArrowColor
        {
            get { return (Color)GetValue(ArrowColorProperty); }
            set { SetValue(ArrowColorProperty, value); }
        }

        public Style TextStyle
        {
            get { return (Style)GetValue(TextStyleProperty); }
            set { SetValue(TextStyleProperty, value); }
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
    }
}
