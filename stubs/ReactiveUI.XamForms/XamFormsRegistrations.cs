// Stand-in for ReactiveUI.XamForms (not served here): only the members RENBEMEX calls.
using System;
using System.Runtime.CompilerServices;
using ReactiveUI;
using Splat;

namespace ReactiveUI.XamForms
{
    /// <summary>
    /// Xamarin.Forms registrations for ReactiveUI.
    /// The real package's class is "ReactiveUI.XamForms.Registrations", which ReactiveUI 20 looks up by
    /// name and casts to its IWantsToRegisterStuff; that interface is internal in ReactiveUI 20.1.1 (no
    /// InternalsVisibleTo for this assembly), so a class of that name here would make RxApp's static
    /// constructor throw InvalidCastException. Registration therefore happens here instead:
    /// - automatically, when this assembly is first used (module initializer): the activation fetcher
    ///   is registered into the current Splat resolver, and again into any resolver set later;
    /// - by hand, <see cref="Register"/>: the fetcher plus RxApp.MainThreadScheduler dispatching
    ///   through Device.BeginInvokeOnMainThread (call it at start, before view models are created).
    /// </summary>
    public static class XamFormsRegistrations
    {
        private static readonly ConditionalWeakTable<IMutableDependencyResolver, object> s_registered =
            new ConditionalWeakTable<IMutableDependencyResolver, object>();

        public static void Register(IMutableDependencyResolver resolver)
        {
            if (resolver == null)
            {
                throw new ArgumentNullException(nameof(resolver));
            }

            RegisterFetcher(resolver);

            // Under a unit-test runner ReactiveUI keeps its immediate scheduler.
            if (!ModeDetector.InUnitTestRunner())
            {
                RxApp.MainThreadScheduler = new XamarinDispatcherScheduler();
            }
        }

        // CA2255 warns about module initializers in libraries; here it is the only way to register
        // without start code, and it only adds a resolver callback.
#pragma warning disable CA2255
        [ModuleInitializer]
#pragma warning restore CA2255
        internal static void RegisterOnLoad()
        {
            Locator.RegisterResolverCallbackChanged(() =>
            {
                if (Locator.CurrentMutable != null)
                {
                    RegisterFetcher(Locator.CurrentMutable);
                }
            });
        }

        private static void RegisterFetcher(IMutableDependencyResolver resolver)
        {
            // Once per resolver, whichever way (automatic or by hand) comes first.
            lock (s_registered)
            {
                if (s_registered.TryGetValue(resolver, out _))
                {
                    return;
                }

                s_registered.Add(resolver, null);
            }

            resolver.RegisterConstant(new ActivationForViewFetcher(), typeof(IActivationForViewFetcher));
        }
    }
}
