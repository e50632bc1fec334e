/*
 * Tracks internet access through Xamarin.Essentials Connectivity. The constructor reads the
 * current state, then maps each ConnectivityChanged event to its NetworkAccess and passes it to
 * Set, which updates Connected and both observables. _hasInternet holds the previous state that
 * Set needs to detect recovery.
 */
using Evvoto.Mobile.Core.Interfaces;
using ReactiveUI;
using System;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Xamarin.Essentials;
using ReactiveUI.Fody.Helpers;

namespace Evvoto.Mobile.Core.Services
{
    public class ConnectivityService : ReactiveObject, IConnectivityService
    {
        [Reactive]
        public bool Connected { get; private set; }

        private bool _hasInternet { get; set; }

        private readonly BehaviorSubject<bool> _hasInternetSubject;
        private readonly BehaviorSubject<bool> _internetRecoveredSubject;

        public IObservable<bool> HasInternet { get; private set; }
        public IObservable<bool> InternetRecovered { get; private set; }

        public ConnectivityService()
        {
            // Only NetworkAccess.Internet counts as connected. Values such as ConstrainedInternet
            // or Local count as no internet.
            _hasInternet = Connectivity.NetworkAccess == NetworkAccess.Internet;
            Connected = _hasInternet;
            // HasInternet and InternetRecovered push each new value to their subscribers, and a
            // new subscriber gets the current value first.
            _hasInternetSubject = new BehaviorSubject<bool>(_hasInternet);
            HasInternet = _hasInternetSubject;
            _internetRecoveredSubject = new BehaviorSubject<bool>(false);
            InternetRecovered = _internetRecoveredSubject;
            Observable.FromEventPattern<ConnectivityChangedEventArgs>(x => Connectivity.ConnectivityChanged += x, x => Connectivity.ConnectivityChanged -= x)
                .Select(x => x.EventArgs.NetworkAccess)
                .Do(Set)
                .Subscribe();
        }

        private void Set(NetworkAccess arg)
        {
            // This must run before _hasInternet is overwritten. Going from no internet to Internet
            // emits true; staying on Internet, or any non-Internet value, emits false.
            _internetRecoveredSubject.OnNext(arg == NetworkAccess.Internet && !_hasInternet);

            _hasInternet = arg == NetworkAccess.Internet;
            _hasInternetSubject.OnNext(_hasInternet);
            Connected = _hasInternet;
        }
    }
}
