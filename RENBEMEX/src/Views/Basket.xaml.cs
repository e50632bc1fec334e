using Evvoto.Mobile.Core.XamarinForms.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RENBEMEX.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Basket : BaseView<Evvoto.Mobile.Core.ViewModel.BasketViewModel>
    {
    }
}
