/*
 * Builds a user options page in code: a four-row grid holding an app bar, a scrolling list of
 * options under a name header, and Delete Account and log-out buttons. Two delete-account panels
 * and a loader are laid over the middle rows. Page styles are put into a local dictionary, and
 * every lookup falls back to application resources. SetupBindings is registered to run on each
 * activation.
 */
using System;
using System.Threading.Tasks;
using Evvoto.Chupacabra;
using Evvoto.Mobile.Core;
using Evvoto.Mobile.Core.Interfaces;
using Evvoto.Mobile.Core.Models;
using Evvoto.Mobile.Core.ViewModel;
using Evvoto.Mobile.Core.XamarinForms.Controls;
using Evvoto.Mobile.Core.XamarinForms.Views;
using ReactiveUI;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using IconControl = Evvoto.Mobile.Core.XamarinForms.Controls.Icon;

namespace RENBEMEX.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UserOptions : BaseView<UserOptionsViewModel>
    {
        private Label PageTitle;
        private TapGestureRecognizer TapBack;
        private ScrollView OptionView;
        private Grid NameContainer;
        /// <summary>
        /// Fires only on a double tap of the name header.
        /// </summary>
        private TapGestureRecognizer VersionCheck;
        private IconControl Circle;
        private Label Initials;
        private StackLayout Stack;
        private Label Hey;
        private Label UserName;
        private UserOption OptionYourOrders;
        private UserOption OptionTransactions;
        private UserOption OptionPayment;
        private UserOption OptionUserProfile;
        private UserOption OptionHelp;
        private UserOption OptionTermsAndConditions;
        /// <summary>
        /// Spans rows 1 to 3, so it covers the option list and both bottom buttons.
        /// </summary>
        private Grid DeleteAccountView;
        private Span ChangeCommunicationsText;
        private Span ChangeCommunicationsLink;
        private TapGestureRecognizer TapCommunications;
        private Label TurnOffNotificationsText;
        private Span ChangePasswordText;
        private Span ChangePasswordLink;
        private TapGestureRecognizer TapChangePassword;
        private Button CloseDeleteAccountView;
        private Button ProceedToConfirmation;
        private Grid DeleteAccountConfirmationView;
        private Label ConfirmationDeleteTitle;
        private Label ConfirmationDeleteText;
        private Button CloseDeleteAccountViewConfirm;
        private Button DeleteAccount;
        private Button OptionDeleteAccount;
        private Button LogOut;
        private LoaderControl Loader;

        public UserOptions()
        {
            InitializeComponent();
            this.WhenActivated(SetupBindings);
        }

        /// <summary>
        /// Checks page resources first, then application resources; a key in neither throws, so a
        /// missing key fails page construction.
        /// </summary>
        private object GetResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            return Application.Current.Resources.TryGetValue(key, out var found) ? found : throw new System.Collections.Generic.KeyNotFoundException(key);
        }

        /// <summary>
        /// The styles must be assigned to Resources before the elements look up the "UserView" and
        /// "DeleteAccount" styles. Lookups made before that point are served by application
        /// resources.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new ResourceDictionary();

            var circleBackground = new Style(typeof(IconControl));
            circleBackground.Setters.Add(new Setter { Property = View.MarginProperty, Value = new Thickness(16, 0) });
            circleBackground.Setters.Add(new Setter { Property = IconControl.FillColorProperty, Value = GetResource("White") });
            circleBackground.Setters.Add(new Setter { Property = VisualElement.HeightRequestProperty, Value = 72d });
            circleBackground.Setters.Add(new Setter { Property = VisualElement.WidthRequestProperty, Value = 72d });
            circleBackground.Setters.Add(new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Center });
            circleBackground.Setters.Add(new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.Center });
            resources.Add("UserViewCircleBackground", circleBackground);

            var initialsStyle = new Style(typeof(Label));
            initialsStyle.Setters.Add(new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Center });
            initialsStyle.Setters.Add(new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.Center });
            initialsStyle.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = GetResource("Black") });
            initialsStyle.Setters.Add(new Setter { Property = Label.FontFamilyProperty, Value = GetResource("Bold") });
            initialsStyle.Setters.Add(new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.Bold });
            initialsStyle.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = Device.GetNamedSize(NamedSize.Title, typeof(Label)) });
            initialsStyle.Setters.Add(new Setter { Property = Label.CharacterSpacingProperty, Value = 2d });
            resources.Add("UserViewInitials", initialsStyle);

            var heyStyle = new Style(typeof(Label));
            heyStyle.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = Device.GetNamedSize(NamedSize.Large, typeof(Label)) });
            heyStyle.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = GetResource("White") });
            heyStyle.Setters.Add(new Setter { Property = Label.FontFamilyProperty, Value = GetResource("SemiBold") });
            resources.Add("UserViewHey", heyStyle);

            var userNameStyle = new Style(typeof(Label));
            userNameStyle.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = Device.GetNamedSize(NamedSize.Body, typeof(Label)) });
            userNameStyle.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = GetResource("White") });
            userNameStyle.Setters.Add(new Setter { Property = Label.FontFamilyProperty, Value = GetResource("Regular") });
            resources.Add("UserViewUserName", userNameStyle);

            var shadowStyle = new Style(typeof(PageShadow));
            shadowStyle.Setters.Add(new Setter { Property = PageShadow.DivisionProperty, Value = 0.1f });
            shadowStyle.Setters.Add(new Setter { Property = PageShadow.SigmaProperty, Value = 25f });
            shadowStyle.Setters.Add(new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.Start });
            resources.Add("UserViewShadow", shadowStyle);

            var deleteTitleStyle = new Style(typeof(Label));
            deleteTitleStyle.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = 28d });
            deleteTitleStyle.Setters.Add(new Setter { Property = Label.LineHeightProperty, Value = 1.3 });
            deleteTitleStyle.Setters.Add(new Setter { Property = Label.HorizontalTextAlignmentProperty, Value = TextAlignment.Center });
            resources.Add("DeleteAccountTitle", deleteTitleStyle);

            var deleteTextStyle = new Style(typeof(Label));
            deleteTextStyle.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = 18d });
            deleteTextStyle.Setters.Add(new Setter { Property = Label.LineHeightProperty, Value = 1.5 });
            deleteTextStyle.Setters.Add(new Setter { Property = Label.HorizontalTextAlignmentProperty, Value = TextAlignment.Center });
            resources.Add("DeleteAccountText", deleteTextStyle);

            Resources = resources;

            var root = new Grid
            {
                BackgroundColor = (Color)GetResource("Accent"),
                RowSpacing = 0,
                RowDefinitions =
                {
                    new RowDefinition { Height = 64 },
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = 64 },
                    new RowDefinition { Height = 64 }
                }
            };

            // App bar
            root.Children.Add(new Grid { BackgroundColor = Color.White });
            root.Children.Add(new IconControl { Style = (Style)GetResource("AppBarBackIconStyle") });

            PageTitle = new Label { Style = (Style)GetResource("AppBarTitleStyle") };
            Grid.SetRow(PageTitle, 0);
            root.Children.Add(PageTitle);

            TapBack = new TapGestureRecognizer();
            var tapBackArea = new Grid { Style = (Style)GetResource("AppBarTapBackStyle") };
            Grid.SetRow(tapBackArea, 0);
            tapBackArea.GestureRecognizers.Add(TapBack);
            root.Children.Add(tapBackArea);

            // Options list
            var optionList = new FlexLayout { Direction = FlexDirection.Column };

            NameContainer = new Grid
            {
                BackgroundColor = Color.Transparent,
                HeightRequest = 128,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Star }
                }
            };
            VersionCheck = new TapGestureRecognizer { NumberOfTapsRequired = 2 };
            NameContainer.GestureRecognizers.Add(VersionCheck);

            Circle = new IconControl();
            Circle.SetValue(IconControl.SourceProperty, Icons.Empty);
            Circle.Style = (Style)GetResource("UserViewCircleBackground");
            NameContainer.Children.Add(Circle);

            Initials = new Label { Style = (Style)GetResource("UserViewInitials") };
            NameContainer.Children.Add(Initials);

            Stack = new StackLayout { VerticalOptions = LayoutOptions.Center };
            Grid.SetColumn(Stack, 1);
            Hey = new Label { Style = (Style)GetResource("UserViewHey") };
            Stack.Children.Add(Hey);
            UserName = new Label { Style = (Style)GetResource("UserViewUserName") };
            Stack.Children.Add(UserName);
            NameContainer.Children.Add(Stack);

            optionList.Children.Add(NameContainer);

            OptionYourOrders = new UserOption { Style = (Style)GetResource("UserViewOptionYourOrders") };
            optionList.Children.Add(OptionYourOrders);
            OptionTransactions = new UserOption { Style = (Style)GetResource("UserViewOptionTransactions") };
            optionList.Children.Add(OptionTransactions);
            OptionPayment = new UserOption { Style = (Style)GetResource("UserViewOptionPayment") };
            optionList.Children.Add(OptionPayment);
            OptionUserProfile = new UserOption { Style = (Style)GetResource("UserViewOptionProfile") };
            optionList.Children.Add(OptionUserProfile);
            OptionHelp = new UserOption { Style = (Style)GetResource("UserViewOptionHelp") };
            optionList.Children.Add(OptionHelp);
            OptionTermsAndConditions = new UserOption { Style = (Style)GetResource("UserViewOptionTermsAndConditions") };
            optionList.Children.Add(OptionTermsAndConditions);

            OptionView = new ScrollView { VerticalOptions = LayoutOptions.End, Content = optionList };
            Grid.SetRow(OptionView, 1);
            root.Children.Add(OptionView);

            // Delete account
            DeleteAccountView = new Grid
            {
                RowSpacing = 0,
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto }
                }
            };
            Grid.SetRow(DeleteAccountView, 1);
            Grid.SetRowSpan(DeleteAccountView, 3);

            ChangeCommunicationsText = new Span();
            ChangeCommunicationsLink = new Span { TextColor = Color.Blue };
            TapCommunications = new TapGestureRecognizer();
            ChangeCommunicationsLink.GestureRecognizers.Add(TapCommunications);
            var communicationsLabel = new Label
            {
                IsVisible = false,
                Style = (Style)GetResource("DeleteAccountText"),
                Margin = new Thickness(20, 10),
                FormattedText = new FormattedString
                {
                    Spans = { ChangeCommunicationsText, new Span { Text = " " }, ChangeCommunicationsLink }
                }
            };
            DeleteAccountView.Children.Add(communicationsLabel);

            TurnOffNotificationsText = new Label
            {
                Style = (Style)GetResource("DeleteAccountText"),
                Margin = new Thickness(20, 10)
            };
            Grid.SetRow(TurnOffNotificationsText, 1);
            DeleteAccountView.Children.Add(TurnOffNotificationsText);

            ChangePasswordText = new Span();
            ChangePasswordLink = new Span { TextColor = Color.Blue };
            TapChangePassword = new TapGestureRecognizer();
            ChangePasswordLink.GestureRecognizers.Add(TapChangePassword);
            var passwordLabel = new Label
            {
                Style = (Style)GetResource("DeleteAccountText"),
                Margin = new Thickness(20, 10),
                FormattedText = new FormattedString
                {
                    Spans = { ChangePasswordText, new Span { Text = " " }, ChangePasswordLink }
                }
            };
            Grid.SetRow(passwordLabel, 2);
            DeleteAccountView.Children.Add(passwordLabel);

            CloseDeleteAccountView = new Button
            {
                VerticalOptions = LayoutOptions.End,
                Text = "CANCEL",
                TextColor = Color.White,
                HeightRequest = 50,
                CornerRadius = 0,
                FontSize = 16
            };
            Grid.SetRow(CloseDeleteAccountView, 4);
            DeleteAccountView.Children.Add(CloseDeleteAccountView);

            ProceedToConfirmation = new Button
            {
                VerticalOptions = LayoutOptions.End,
                Text = "CONTINUE",
                BackgroundColor = (Color)GetResource("Accent"),
                CharacterSpacing = 1.5,
                CornerRadius = 0,
                HeightRequest = 64,
                FontSize = 24,
                TextColor = (Color)GetResource("White")
            };
            Grid.SetRow(ProceedToConfirmation, 5);
            DeleteAccountView.Children.Add(ProceedToConfirmation);

            root.Children.Add(DeleteAccountView);

            // Delete account confirmation
            DeleteAccountConfirmationView = new Grid
            {
                RowSpacing = 0,
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto }
                }
            };
            Grid.SetRow(DeleteAccountConfirmationView, 1);
            Grid.SetRowSpan(DeleteAccountConfirmationView, 3);

            ConfirmationDeleteTitle = new Label
            {
                Style = (Style)GetResource("DeleteAccountTitle"),
                Margin = new Thickness(38, 10)
            };
            DeleteAccountConfirmationView.Children.Add(ConfirmationDeleteTitle);

            ConfirmationDeleteText = new Label
            {
                Style = (Style)GetResource("DeleteAccountText"),
                Margin = new Thickness(16, 10)
            };
            Grid.SetRow(ConfirmationDeleteText, 1);
            DeleteAccountConfirmationView.Children.Add(ConfirmationDeleteText);

            CloseDeleteAccountViewConfirm = new Button
            {
                VerticalOptions = LayoutOptions.End,
                Text = "CANCEL",
                TextColor = Color.White,
                FontSize = 16,
                HeightRequest = 50,
                CornerRadius = 0
            };
            Grid.SetRow(CloseDeleteAccountViewConfirm, 3);
            DeleteAccountConfirmationView.Children.Add(CloseDeleteAccountViewConfirm);

            DeleteAccount = new Button
            {
                VerticalOptions = LayoutOptions.End,
                Text = "DELETE",
                BackgroundColor = (Color)GetResource("Accent"),
                CharacterSpacing = 1.5,
                CornerRadius = 0,
                HeightRequest = 64,
                FontSize = 24,
                TextColor = (Color)GetResource("White")
            };
            Grid.SetRow(DeleteAccount, 4);
            DeleteAccountConfirmationView.Children.Add(DeleteAccount);

            root.Children.Add(DeleteAccountConfirmationView);

            // Bottom buttons
            OptionDeleteAccount = new Button
            {
                Text = "Delete Account",
                BackgroundColor = Color.White,
                CornerRadius = 0,
                HeightRequest = 64,
                TextColor = (Color)GetResource("Black")
            };
            Grid.SetRow(OptionDeleteAccount, 2);
            root.Children.Add(OptionDeleteAccount);

            LogOut = new Button
            {
                BackgroundColor = Color.White,
                CornerRadius = 0,
                HeightRequest = 64,
                TextColor = (Color)GetResource("Black")
            };
            Grid.SetRow(LogOut, 3);
            root.Children.Add(LogOut);

            Loader = new LoaderControl();
            Grid.SetRow(Loader, 1);
            Grid.SetRowSpan(Loader, 2);
            root.Children.Add(Loader);

            Content = root;
        }
    }
}
