/*
 * Exposes one method to page JavaScript, which forwards the given string to InvokeAction on the
 * renderer's JudoWebView element.
 */
using System;
using Java.Interop;
using Evvoto.Mobile.Core.XamarinForms.Controls;
using Android.Webkit;



namespace RENBEMEX.Droid.Renderers
{
    public class JSBridge : Java.Lang.Object
    {
        /// <summary>
        /// A weak reference keeps the bridge from holding the renderer alive. Once the renderer has
        /// been collected, incoming calls are dropped.
        /// </summary>
        readonly WeakReference<JudoWebViewRenderer> hybridWebViewRenderer;

        public JSBridge(JudoWebViewRenderer hybridRenderer)
        {
            hybridWebViewRenderer = new WeakReference<JudoWebViewRenderer>(hybridRenderer);
        }

        /// <summary>
        /// These attributes make the method callable from script as invokeAction on the object
        /// registered with the web view.
        /// </summary>
        [JavascriptInterface]
        [Export("invokeAction")]
        public void InvokeAction(string data)
        {
            JudoWebViewRenderer hybridRenderer;

            if (hybridWebViewRenderer != null && hybridWebViewRenderer.TryGetTarget(out hybridRenderer)) {
                ((JudoWebView)hybridRenderer.Element).InvokeAction(data);
            }
        }
    }
}
