/*
 * Android renderer for JudoWebView that links page script to the element. When a new element is
 * attached, it installs a client that injects a function named invokeCSharpAction and registers a
 * JSBridge under the name jsBridge. A page call to invokeCSharpAction therefore reaches the
 * element's InvokeAction. When an element is replaced, the interface is removed and the element's
 * Cleanup runs. On disposal, Cleanup also runs.
 */
using System;
using Android.Content;
using Evvoto.Mobile.Core.XamarinForms.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(JudoWebView), typeof(RENBEMEX.Droid.Renderers.JudoWebViewRenderer))]
namespace RENBEMEX.Droid.Renderers
{
    public class JudoWebViewRenderer : WebViewRenderer
	{
		/// <summary>
		/// The jsBridge name in this script must match the name the bridge is registered under
		/// below.
		/// </summary>
		const string JavascriptFunction = "function invokeCSharpAction(data){jsBridge.invokeAction(data);}";

		readonly Context _context;

        bool _isDisposed;
        public JudoWebViewRenderer(Context context) : base(context)
		{
			_context = context;
		}

		protected override void OnElementChanged(ElementChangedEventArgs<WebView> e)
		{
			base.OnElementChanged(e);

			if (Element is JudoWebView) {
				if (e.OldElement != null) {
					Control.RemoveJavascriptInterface("jsBridge");
					((JudoWebView)Element).Cleanup();
				}

				if (e.NewElement != null) {
					Control.SetWebViewClient(new JavascriptWebViewClient(this, e.NewElement, $"javascript: {JavascriptFunction}"));
					Control.AddJavascriptInterface(new JSBridge(this), "jsBridge");
				}
			}
		}
		protected override void Dispose(bool disposing)
		{
			// This guard makes Cleanup and base disposal run at most once, even if Dispose is
			// called repeatedly.
			if (_isDisposed) {
				return;
			}

			_isDisposed = true;

			if (disposing) {
				((JudoWebView)Element).Cleanup();
			}

			base.Dispose(disposing);
			GC.SuppressFinalize(this);
		}
	}
}
