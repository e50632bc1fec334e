/*
 * Shell renderer that gives the bottom navigation bar its own appearance tracker. A new tracker is
 * created for each shell item. When appearance is applied, the tracker sets an icon on one menu
 * item, always shows labels and turns off icon tinting. Reset and dispose do nothing, so these
 * settings stay in place after they are applied.
 */
using Android.Content;
using Google.Android.Material.BottomNavigation;
using Google.Android.Material.Navigation;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

using static Android.Resource;
using AColor = Android.Graphics.Color;


namespace RENBEMEX.Droid.Renderers
{
    public class CustomShellRenderer : ShellRenderer
    {
        public CustomShellRenderer(Context context) : base(context)
        {
        }

        protected override IShellBottomNavViewAppearanceTracker CreateBottomNavViewAppearanceTracker(ShellItem shellItem)
        {
            return new CustomBottomNavAppearance();
        }

        public class CustomBottomNavAppearance : IShellBottomNavViewAppearanceTracker
        {
            public void Dispose()
            {
            }

            public void ResetAppearance(BottomNavigationView bottomView)
            {
            }

            public void SetAppearance(BottomNavigationView bottomView, IShellAppearanceElement appearance)
            {
                Android.Views.IMenu menu = bottomView.Menu;
                // Index 2 is zero-based, so this is the third item in the bottom bar's menu.
                Android.Views.IMenuItem item = menu.GetItem(2);
                if (item.IsChecked) {
                    item.SetIcon(2131165569);
                } else {
                    item.SetIcon(2131165569);
                }
                // Labels stay visible on every item, whatever the number of items.
                bottomView.LabelVisibilityMode = LabelVisibilityMode.LabelVisibilityLabeled;
                // With a null tint list, icons keep their drawable colours instead of taking the
                // checked or unchecked tint.
                bottomView.ItemIconTintList = null;
            }
        }
    }
}
