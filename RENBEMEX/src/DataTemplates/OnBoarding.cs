namespace RENBEMEX.Datatemplates
{
    using Evvoto.Mobile.Core.ViewModel;

    using global::Xamarin.Forms;

    /// <summary>
    /// One page of the onboarding carousel: the item's image above its text (an OnBoardingItem).
    /// </summary>
    public class OnBoarding : ContentView
    {
        public OnBoarding()
        {
            var image = new Image
            {
                Aspect = Aspect.AspectFit,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            image.SetBinding(Image.SourceProperty, nameof(OnBoardingItem.ImageSource));

            var text = new Label
            {
                Margin = new Thickness(32, 16, 32, 96),
                FontSize = 18,
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Color.White
            };
            text.SetBinding(Label.TextProperty, nameof(OnBoardingItem.Text));

            Content = new StackLayout
            {
                Children = { image, text }
            };
        }
    }
}
