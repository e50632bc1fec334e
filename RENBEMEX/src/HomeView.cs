namespace RENBEMEX
{
    using I18NPortable;

    using RENBEMEX.Views;

    using global::Xamarin.Forms;

    /// <summary>
    /// The home of a logged-in user: a Shell whose tab bar holds the four tab pages, each of which
    /// takes its view model from Splat. The tab indexes are the ones GoToHomeIndex is given.
    /// </summary>
    public class HomeView : Shell
    {
        public const int LoyaltyTab = 0;
        public const int OffersTab = 1;
        public const int OurMenuTab = 2;
        public const int ServicesTab = 3;

        public HomeView()
        {
            Items.Add(new TabBar
            {
                Items =
                {
                    Tab("Home.TabOne", new TabLoyalty()),
                    Tab("Home.TabTwo", new TabOffers()),
                    Tab("Home.TabThree", new TabOurMenu()),
                    Tab("Home.TabFour", new TabServices())
                }
            });
        }

        private static ShellContent Tab(string titleKey, Page page)
        {
            return new ShellContent
            {
                Title = titleKey.Translate(),
                Content = page
            };
        }
    }
}
