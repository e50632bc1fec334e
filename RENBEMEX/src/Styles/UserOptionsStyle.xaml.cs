/*
 * Backs a XAML-compiled resource dictionary whose styles are loaded when it is constructed.
 */
using Evvoto.Mobile.Core.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evvoto.Mobile.Core.XamarinForms.Controls.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class UserOptionsStyle : ResourceDictionary
	{
		public UserOptionsStyle()
		{
			// Fills the dictionary from its XAML; without this call it stays empty.
			InitializeComponent();
		}
	}
}
