/*
 * References the Expander type and its constructor so that static linking keeps them.
 */
using Android.App;
using Xamarin.Forms;

namespace RENBEMEX.Droid
{
	public class LinkerPleaseInclude
	{
		public void Include (Xamarin.CommunityToolkit.UI.Views.Expander expander)
		{
			expander = new Xamarin.CommunityToolkit.UI.Views.Expander ();
		}
	}
}
