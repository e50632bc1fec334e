using System;
using Xamarin.Forms;

namespace Evvoto.Mobile.Core.XamarinForms.Controls
{
    /// <summary>
    /// The web view of the Judo payment page, bridged to script: the page hosting it registers an
    /// action, and the platform (its renderer's script bridge, where the web page calls
    /// invokeCSharpAction(data)) hands the web page's answer to InvokeAction.
    /// </summary>
    public class JudoWebView : WebView
    {
        private Action<string> _action;

        public void RegisterAction(Action<string> action)
        {
            _action = action;
        }

        /// <summary>
        /// Runs the registered action, if any, with the web page's answer.
        /// </summary>
        public void InvokeAction(string data)
        {
            _action?.Invoke(data);
        }

        /// <summary>
        /// Drops the registered action.
        /// </summary>
        public void Cleanup()
        {
            _action = null;
        }
    }
}
