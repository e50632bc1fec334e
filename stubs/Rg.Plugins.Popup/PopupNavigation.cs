// Stand-in for Rg.Plugins.Popup (not served here): only the members RENBEMEX calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Services
{
    /// <summary>
    /// The popup stack (topmost popup last). Pushing a popup attaches it to Application.Current
    /// (so its resources resolve) and sends it Appearing; popping or removing sends Disappearing and
    /// detaches it. Nothing animates; every call finishes at once. A host that draws the screen shows
    /// <c>PopupStack.LastOrDefault()</c> on top of the current page.
    /// </summary>
    public class PopupNavigation
    {
        private static readonly Lazy<PopupNavigation> s_instance = new Lazy<PopupNavigation>(() => new PopupNavigation());

        private readonly List<PopupPage> _stack = new List<PopupPage>();

        public static PopupNavigation Instance => s_instance.Value;

        public IReadOnlyList<PopupPage> PopupStack => _stack.AsReadOnly();

        public Task PushAsync(PopupPage page, bool animate = true)
        {
            if (page == null)
            {
                throw new ArgumentNullException(nameof(page));
            }

            if (_stack.Contains(page))
            {
                throw new InvalidOperationException("The page has already been pushed.");
            }

            _stack.Add(page);
            if (page.Parent == null && Application.Current != null)
            {
                page.Parent = Application.Current;
            }

            page.SendAppearing();
            return Task.CompletedTask;
        }

        public Task PopAsync(bool animate = true)
        {
            if (_stack.Count == 0)
            {
                throw new InvalidOperationException("No page in PopupStack.");
            }

            return RemovePageAsync(_stack[_stack.Count - 1], animate);
        }

        public async Task PopAllAsync(bool animate = true)
        {
            while (_stack.Count > 0)
            {
                await PopAsync(animate);
            }
        }

        public Task RemovePageAsync(PopupPage page, bool animate = true)
        {
            if (page == null)
            {
                throw new ArgumentNullException(nameof(page));
            }

            if (!_stack.Remove(page))
            {
                throw new InvalidOperationException("The page has not been pushed yet or has been removed already.");
            }

            page.SendDisappearing();
            if (page.Parent == Application.Current)
            {
                page.Parent = null;
            }

            return Task.CompletedTask;
        }
    }
}
