using Evvoto.Mobile.Core.Interfaces;
using ReactiveUI;
using System;
using System.Reactive.Linq;
using Xamarin.Essentials;
using ReactiveUI.Fody.Helpers;

namespace Evvoto.Mobile.Core.Services
{
    /// <summary>
    /// Tracks network access through Xamarin.Essentials and exposes it both as a bindable property
    /// and as observables.
    /// </summary>
    public class ConnectivityService : ReactiveObject, IConnectivityService
    {
        [Reactive]
        public bool Connected { get; private set; }

        private bool _hasInternet { get; set; }

        public IObservable<bool> HasInternet { get; private set; }
        public IObservable<bool> InternetRecovered { get; private set; }

        public ConnectivityService()
        {
            _hasInternet = Connectivity.NetworkAccess == NetworkAccess.Internet;
            Connected = _hasInternet;
            // Observable.Return produces a single snapshot, so these properties are replaced on
            // each change rather than pushing new values. Subscribers must read them again to see
            // an update.
            HasInternet = Observable.Return(_hasInternet);
            InternetRecovered = Observable.Return(false);
            Observable.FromEventPattern<ConnectivityChangedEventArgs>(x => Connectivity.ConnectivityChanged += x, x => Connectivity.ConnectivityChanged -= x)
                .Select(x => x.EventArgs.NetworkAccess)
                .Do(Set)
                .Subscribe();
        }

        private void Set(NetworkAccess arg)
        {
            // InternetRecovered is true only for the change that went from no internet to
            // internet; any later change resets it.
            InternetRecovered = Observable.Return(false);
            if (arg == NetworkAccess.Internet && !_hasInternet)
            {
                InternetRecovered = Observable.Return(true);
            }

            // Any NetworkAccess other than Internet, including Local or ConstrainedInternet,
            // counts as disconnected.
            _hasInternet = arg == NetworkAccess.Internet;
            HasInternet = Observable.Return(_hasInternet);
            Connected = _hasInternet;
        }
    }
}
