using System.Windows.Input;
using Evvoto.Mobile.Core.ViewModel;
using Xamarin.Forms;

namespace Evvoto.Mobile.Core.XamarinForms.Controls
{
    /// <summary>
    /// A labelled entry with an underline: the ViewModel's Title, an Entry (Placeholder, Text
    /// two-way), the ViewModel's Instructions and a line. The control's BindingContext is its
    /// ViewModel, and State is kept in step with ViewModel.State.
    /// Focus sets State Focused (the view model then resets its Validation); losing focus sets
    /// State Hold and then ViewModel.Validation Validating, which is when the view models
    /// validate the field. The keyboard's return key focuses Next and executes Command.
    /// An Error state or an Invalid validation paints the instructions and the line in
    /// ValidatorColor.
    /// </summary>
    public class EntryUnderlined : StackLayout
    {
        #region Bindable properties.

        public static readonly BindableProperty ViewModelProperty = BindableProperty.Create(
            nameof(ViewModel), typeof(EntryUnderlinedViewModel), typeof(EntryUnderlined),
            propertyChanged: (b, o, n) => ((EntryUnderlined)b).BindingContext = n);

        public static readonly BindableProperty StateProperty = BindableProperty.Create(
            nameof(State), typeof(EntryState), typeof(EntryUnderlined), EntryState.Hold, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((EntryUnderlined)b).UpdateValidator());

        public static readonly BindableProperty CommandProperty = BindableProperty.Create(
            nameof(Command), typeof(ICommand), typeof(EntryUnderlined));

        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(
            nameof(CommandParameter), typeof(object), typeof(EntryUnderlined));

        public static readonly BindableProperty NextProperty = BindableProperty.Create(
            nameof(Next), typeof(EntryUnderlined), typeof(EntryUnderlined));

        public static readonly BindableProperty ReturnTypeProperty = BindableProperty.Create(
            nameof(ReturnType), typeof(ReturnType), typeof(EntryUnderlined), ReturnType.Default,
            propertyChanged: (b, o, n) => ((EntryUnderlined)b)._entry.ReturnType = (ReturnType)n);

        public static readonly BindableProperty KeyboardProperty = BindableProperty.Create(
            nameof(Keyboard), typeof(Keyboard), typeof(EntryUnderlined), Keyboard.Default,
            propertyChanged: (b, o, n) => ((EntryUnderlined)b)._entry.Keyboard = (Keyboard)n);

        public static readonly BindableProperty IsPasswordProperty = BindableProperty.Create(
            nameof(IsPassword), typeof(bool), typeof(EntryUnderlined), false,
            propertyChanged: (b, o, n) => ((EntryUnderlined)b)._entry.IsPassword = (bool)n);

        public static readonly BindableProperty LabelTitleStyleProperty = BindableProperty.Create(
            nameof(LabelTitleStyle), typeof(Style), typeof(EntryUnderlined),
            propertyChanged: (b, o, n) => ((EntryUnderlined)b)._title.Style = (Style)n);

        public static readonly BindableProperty LabelValidationStyleProperty = BindableProperty.Create(
            nameof(LabelValidationStyle), typeof(Style), typeof(EntryUnderlined),
            propertyChanged: (b, o, n) => ((EntryUnderlined)b)._instructions.Style = (Style)n);

        public static readonly BindableProperty EntryStyleProperty = BindableProperty.Create(
            nameof(EntryStyle), typeof(Style), typeof(EntryUnderlined),
            propertyChanged: (b, o, n) => ((EntryUnderlined)b)._entry.Style = (Style)n);

        public static readonly BindableProperty LineStyleProperty = BindableProperty.Create(
            nameof(LineStyle), typeof(Style), typeof(EntryUnderlined),
            propertyChanged: (b, o, n) => ((EntryUnderlined)b)._line.Style = (Style)n);

        public static readonly BindableProperty ValidatorColorProperty = BindableProperty.Create(
            nameof(ValidatorColor), typeof(Color), typeof(EntryUnderlined), Color.Red,
            propertyChanged: (b, o, n) => ((EntryUnderlined)b).UpdateValidator());

        /// <summary>
        /// ViewModel.Validation, read to paint the validator colour.
        /// </summary>
        private static readonly BindableProperty ValidationProperty = BindableProperty.Create(
            "Validation", typeof(EntryValidation), typeof(EntryUnderlined), EntryValidation.Hold,
            propertyChanged: (b, o, n) => ((EntryUnderlined)b).UpdateValidator());

        #endregion

        private readonly Label _title;
        private readonly Entry _entry;
        private readonly Label _instructions;
        private readonly BoxView _line;

        public EntryUnderlined()
        {
            Spacing = 0;

            // No ViewModel yet: a context of its own keeps the page's view model out of the
            // bindings below.
            BindingContext = null;

            _title = new Label();
            _title.SetBinding(Label.TextProperty, nameof(EntryUnderlinedViewModel.Title));

            _entry = new Entry();
            _entry.SetBinding(Entry.TextProperty, nameof(EntryUnderlinedViewModel.Text), BindingMode.TwoWay);
            _entry.SetBinding(Entry.PlaceholderProperty, nameof(EntryUnderlinedViewModel.Placeholder));
            _entry.Focused += (s, e) => State = EntryState.Focused;
            _entry.Unfocused += (s, e) => OnEntryUnfocused();
            _entry.Completed += (s, e) => Complete();

            _instructions = new Label();
            _instructions.SetBinding(Label.TextProperty, nameof(EntryUnderlinedViewModel.Instructions));

            _line = new BoxView { HeightRequest = 1 };

            this.SetBinding(StateProperty, nameof(EntryUnderlinedViewModel.State), BindingMode.TwoWay);
            this.SetBinding(ValidationProperty, nameof(EntryUnderlinedViewModel.Validation));

            Children.Add(_title);
            Children.Add(_entry);
            Children.Add(_instructions);
            Children.Add(_line);
        }

        #region Properties.

        public EntryUnderlinedViewModel ViewModel
        {
            get { return (EntryUnderlinedViewModel)GetValue(ViewModelProperty); }
            set { SetValue(ViewModelProperty, value); }
        }

        public EntryState State
        {
            get { return (EntryState)GetValue(StateProperty); }
            set { SetValue(StateProperty, value); }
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

        public EntryUnderlined Next
        {
            get { return (EntryUnderlined)GetValue(NextProperty); }
            set { SetValue(NextProperty, value); }
        }

        public ReturnType ReturnType
        {
            get { return (ReturnType)GetValue(ReturnTypeProperty); }
            set { SetValue(ReturnTypeProperty, value); }
        }

        public Keyboard Keyboard
        {
            get { return (Keyboard)GetValue(KeyboardProperty); }
            set { SetValue(KeyboardProperty, value); }
        }

        public bool IsPassword
        {
            get { return (bool)GetValue(IsPasswordProperty); }
            set { SetValue(IsPasswordProperty, value); }
        }

        public Style LabelTitleStyle
        {
            get { return (Style)GetValue(LabelTitleStyleProperty); }
            set { SetValue(LabelTitleStyleProperty, value); }
        }

        public Style LabelValidationStyle
        {
            get { return (Style)GetValue(LabelValidationStyleProperty); }
            set { SetValue(LabelValidationStyleProperty, value); }
        }

        public Style EntryStyle
        {
            get { return (Style)GetValue(EntryStyleProperty); }
            set { SetValue(EntryStyleProperty, value); }
        }

        public Style LineStyle
        {
            get { return (Style)GetValue(LineStyleProperty); }
            set { SetValue(LineStyleProperty, value); }
        }

        public Color ValidatorColor
        {
            get { return (Color)GetValue(ValidatorColorProperty); }
            set { SetValue(ValidatorColorProperty, value); }
        }

        #endregion

        private void OnEntryUnfocused()
        {
            State = EntryState.Hold;
            if (ViewModel != null)
            {
                ViewModel.Validation = EntryValidation.Validating;
            }
        }

        private void Complete()
        {
            Next?._entry.Focus();
            if (Command != null && Command.CanExecute(CommandParameter))
            {
                Command.Execute(CommandParameter);
            }
        }

        private void UpdateValidator()
        {
            if (State == EntryState.Error || (EntryValidation)GetValue(ValidationProperty) == EntryValidation.Invalid)
            {
                _instructions.TextColor = ValidatorColor;
                _line.Color = ValidatorColor;
            }
            else
            {
                _instructions.ClearValue(Label.TextColorProperty);
                _line.ClearValue(BoxView.ColorProperty);
            }
        }
    }
}
