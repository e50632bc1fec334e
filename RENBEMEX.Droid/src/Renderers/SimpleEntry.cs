/*
 * Replaces the renderer for every Entry. Once the native control exists, it removes the control's
 * background, which also removes the default underline. For entries that are not passwords, it
 * turns off suggestions.
 */
using Android.Content;
using Android.Graphics.Drawables;
using Android.Text;

using Android.Views;
using RENBEMEX.Droid.Renderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(Entry), typeof(SimpleEntry))]
namespace RENBEMEX.Droid.Renderers
{
    public class SimpleEntry : EntryRenderer
    {
        public SimpleEntry(Context context) : base(context)
        {
            AutoPackage = false;
        }
        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);

            if (Control != null && e.NewElement != null) {
                Control.Background = null;
                if (!e.NewElement.IsPassword) {
                    // This assignment replaces the whole input type with only the no-suggestions
                    // flag. Password entries are skipped so that they keep their masked input
                    // type.
                    Control.InputType = InputTypes.TextFlagNoSuggestions;
                }
            }
        }
    }
}
