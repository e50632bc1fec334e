// Stand-in for ReactiveUI.XamForms (not served here): only the members RENBEMEX calls.
using System;
using System.ComponentModel;
using System.Reactive;
using System.Reactive.Linq;
using ReactiveUI;
using Xamarin.Forms;

namespace ReactiveUI.XamForms
{
    /// <summary>
    /// Tells ReactiveUI's WhenActivated when a Xamarin.Forms page or view is active.
    /// A Page is activated by its Appearing event and deactivated by Disappearing.
    /// A View is active while it is attached to a parent element: checked when WhenActivated
    /// subscribes and again whenever Parent changes. A view placed in a page is therefore active from
    /// the moment it is added to the page (before the page appears) until it is removed from it.
    /// IsVisible is not part of the rule: BasketProductExtraTemplate binds its own IsVisible, and a
    /// view that hid itself would otherwise switch its own bindings off.
    /// </summary>
    public class ActivationForViewFetcher : IActivationForViewFetcher
    {
        public int GetAffinityForView(Type view)
        {
            return typeof(Page).IsAssignableFrom(view) || typeof(View).IsAssignableFrom(view) ? 10 : 0;
        }

        public IObservable<bool> GetActivationForView(IActivatableView view)
        {
            if (view is Page page)
            {
                var appearing = Observable.FromEventPattern<EventHandler, EventArgs>(
                    h => page.Appearing += h, h => page.Appearing -= h).Select(_ => true);
                var disappearing = Observable.FromEventPattern<EventHandler, EventArgs>(
                    h => page.Disappearing += h, h => page.Disappearing -= h).Select(_ => false);
                return appearing.Merge(disappearing).DistinctUntilChanged();
            }

            if (view is View element)
            {
                return Observable.FromEventPattern<PropertyChangedEventHandler, PropertyChangedEventArgs>(
                        h => element.PropertyChanged += h, h => element.PropertyChanged -= h)
                    .Where(e => e.EventArgs.PropertyName == nameof(Element.Parent))
                    .Select(_ => Unit.Default)
                    .StartWith(Unit.Default)
                    .Select(_ => element.Parent != null)
                    .DistinctUntilChanged();
            }

            return Observable.Return(false);
        }
    }
}
