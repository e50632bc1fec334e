using Evvoto.Mobile.Core.XamarinForms.Controls;
using Evvoto.Mobile.Core.ViewModel;
using ReactiveUI;
using Xamarin.Forms;

namespace Evvoto.Mobile.Core.XamarinForms.Views
{
    /// <summary>
    /// A web page: an app bar (back icon and the view model's Title) over a WebView showing the
    /// view model's Url. The bar is styled by the app's WebBackgroundAppBarStyle,
    /// WebBackgroundAlternativeAppBarStyle, WebAppBarImageStyle, WebBackIconStyle and
    /// WebTitleStyle resources; tapping the back icon executes Back.
    /// </summary>
    public class Web : BaseView<WebViewModel>
    {
        private readonly Icon BackIcon;
        private readonly TapGestureRecognizer TapBack;
        private readonly Label PageTitle;
        private readonly WebView Browser;

        public Web()
        {
            var bar = new Grid { HeightRequest = 64 };
            var background = new BoxView();
            background.SetDynamicResource(StyleProperty, "WebBackgroundAppBarStyle");
            var alternativeBackground = new BoxView();
            alternativeBackground.SetDynamicResource(StyleProperty, "WebBackgroundAlternativeAppBarStyle");
            var image = new Xamarin.Forms.Image();
            image.SetDynamicResource(StyleProperty, "WebAppBarImageStyle");
            PageTitle = new Label();
            PageTitle.SetDynamicResource(StyleProperty, "WebTitleStyle");
            BackIcon = new Icon { Source = Icons.ArrowRounded, HorizontalOptions = LayoutOptions.Start };
            BackIcon.SetDynamicResource(StyleProperty, "WebBackIconStyle");
            TapBack = new TapGestureRecognizer();
            BackIcon.GestureRecognizers.Add(TapBack);
            bar.Children.Add(background);
            bar.Children.Add(alternativeBackground);
            bar.Children.Add(image);
            bar.Children.Add(PageTitle);
            bar.Children.Add(BackIcon);

            Browser = new WebView { VerticalOptions = LayoutOptions.FillAndExpand };

            Content = new StackLayout
            {
                Spacing = 0,
                Children = { bar, Browser }
            };

            this.WhenActivated(d =>
            {
                d(this.OneWayBind(ViewModel, vm => vm.Title, v => v.PageTitle.Text));
                d(this.OneWayBind(ViewModel, vm => vm.Url, v => v.Browser.Source, url => (WebViewSource)url));
                d(this.BindCommand(ViewModel, vm => vm.Back, v => v.TapBack));
            });
        }
    }
}
