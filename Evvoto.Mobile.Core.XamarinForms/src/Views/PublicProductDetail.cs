using Evvoto.Mobile.Core.ViewModel;
using ReactiveUI;
using Splat;
using Xamarin.Forms;

namespace Evvoto.Mobile.Core.XamarinForms.Views
{
    /// <summary>
    /// Page of a public (hard-coded) menu's product: its name and price, and a sign-up button. Its view
    /// model is the one Builder's UseHardcodedMenu registers for this page, until navigation hands it the
    /// one of the product tapped.
    /// </summary>
    public class PublicProductDetail : BaseView<PublicProductDetailViewModel>
    {
        private readonly Label ProductName;
        private readonly Label Price;
        private readonly Button SignUp;

        public PublicProductDetail()
        {
            ViewModel = Locator.Current.GetService(typeof(IViewFor<PublicProductDetail>)) as PublicProductDetailViewModel;
            ProductName = new Label();
            Price = new Label();
            SignUp = new Button { Text = "Sign up" };
            Content = new StackLayout { Children = { ProductName, Price, SignUp } };

            this.WhenActivated(d =>
            {
                d(this.OneWayBind(ViewModel, vm => vm.Product.Description, v => v.ProductName.Text));
                d(this.OneWayBind(ViewModel, vm => vm.Product.Price, v => v.Price.Text));
                d(this.BindCommand(ViewModel, vm => vm.SignUp, v => v.SignUp));
            });
        }
    }
}
