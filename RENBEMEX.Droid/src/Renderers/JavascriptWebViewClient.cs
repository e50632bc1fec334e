/*
 * Web view client that runs a given script each time a page finishes loading, after the base Forms
 * handling has run.
 */
using Android.Content.Res;
using Android.Graphics;
using Android.Webkit;
using Xamarin.Forms.Platform.Android;
using Android.OS;
using RENBEMEX.Droid.Renderers;

namespace RENBEMEX.Droid.Renderers
{
    public class JavascriptWebViewClient : FormsWebViewClient
    {
		readonly Xamarin.Forms.WebView webView;
        string _javascript;

        public JavascriptWebViewClient(JudoWebViewRenderer renderer, Xamarin.Forms.WebView webView, string javascript) : base(renderer)
		{
            _javascript = javascript;
			this.webView = webView;
		}

        public async override void OnPageFinished (Android.Webkit.WebView view, string url)
		{
            base.OnPageFinished(view, url); 
            // Because this runs after every page load, the injected function is defined again on
            // each navigation. The null callback discards the script's result.
            view.EvaluateJavascript(_javascript, null);
        }
    }
}
