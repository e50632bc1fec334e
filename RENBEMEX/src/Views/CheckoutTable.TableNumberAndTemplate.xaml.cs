/*
 * Returns the table number entry to normal state on any text change and supplies the basket
 * product item template.
 */
using Evvoto.Mobile.Core;
using Evvoto.Mobile.Core.ViewModel;
using Evvoto.Mobile.Core.XamarinForms.Views;
using RENBEMEX.DataTemplates;
using Xamarin.Forms;

namespace RENBEMEX.Views
{
	public partial class CheckoutTable : BaseView<CheckoutTableViewModel>
    {
	    void TableNumberTextChanged(string text)
	    {
		    TableNumber.State = EntryState.Normal;
	    }

	    /// <summary>
	    /// Each read builds a new DataTemplate.
	    /// </summary>
	    private DataTemplate BasketProductItemTemplate => new DataTemplate(() => new BasketProductTemplate());
    }
}
