/*
 * Ties one CancellationTokenSource to connectivity so that network work using the token stops when
 * the connection drops. The constructor subscribes to two streams on the connectivity service.
 * When HasInternet reports false, the current source is cancelled. When InternetRecovered reports
 * true, a fresh source replaces it, so later work gets a live token. Subclasses read the protected
 * field at the moment they start an operation, so they always get whichever source is current.
 */
using System;
using System.Reactive.Linq;
using System.Threading;
using Evvoto.Mobile.Core.Interfaces;
using ReactiveUI;
using Splat;

namespace Evvoto.Mobile.Core.Services.Base
{
    public class CancellableService:  ReactiveObject, IDisposable
    {
        private readonly IConnectivityService _connectivityService;

        /// <summary>
        /// Replaced on internet recovery and set to null by Dispose, so callers must read it again
        /// each time instead of caching it.
        /// </summary>
        protected CancellationTokenSource CancellationToken;

        public CancellableService(IConnectivityService connectivityService = null)
        {
            _connectivityService = connectivityService ?? Locator.Current.GetService<IConnectivityService>();
            
            CancellationToken = new CancellationTokenSource();

            _connectivityService.HasInternet.Do(hasInternet =>
            {
                if (!hasInternet)
                {
                    // The null-conditional guards cover the case where Dispose has already cleared
                    // the field before a later connectivity change arrives.
                    if(CancellationToken?.Token.CanBeCanceled == true)
                        CancellationToken?.Cancel();
                }
            })
            .Subscribe();

            _connectivityService.InternetRecovered
                .Where(x => x)
                .Do(x =>
                {
                    CancellationToken = new CancellationTokenSource();
                })
                .Subscribe();
        }
        
        public void Dispose()
        {
            // Returns early if the source is already null, so a second Dispose call does nothing.
            if (CancellationToken == null || !CancellationToken.Token.CanBeCanceled)
                return;
            CancellationToken.Cancel();
            CancellationToken.Dispose();
            CancellationToken = null;
        }
    }
}
