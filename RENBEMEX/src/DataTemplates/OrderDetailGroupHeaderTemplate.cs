namespace RENBEMEX.DataTemplates
{
    using Evvoto.Mobile.Core.ViewModel.Product;

    using global::Xamarin.Forms;

    /// <summary>
    /// Header of a group of product extras: the group's title and what it requires (a
    /// ProductExtraGrouped).
    /// </summary>
    public class OrderDetailGroupHeaderTemplate : ContentView
    {
        public OrderDetailGroupHeaderTemplate()
        {
            var title = new Label
            {
                FontSize = 16,
                TextColor = Color.Black
            };
            title.SetBinding(Label.TextProperty, nameof(ProductExtraGrouped.Title));

            var requiredText = new Label
            {
                FontSize = 12,
                TextColor = Color.FromHex("#7C7C7C")
            };
            requiredText.SetBinding(Label.TextProperty, nameof(ProductExtraGrouped.RequiredText));

            Content = new StackLayout
            {
                Padding = new Thickness(16, 12),
                BackgroundColor = Color.FromHex("#EAEAEA"),
                Spacing = 2,
                Children = { title, requiredText }
            };
        }
    }
}
