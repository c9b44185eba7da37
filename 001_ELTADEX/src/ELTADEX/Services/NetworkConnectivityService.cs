/*
 * Exposes the device's connectivity, read from CrossConnectivity, as observables.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using Plugin.Connectivity;
using Plugin.Connectivity.Abstractions;

namespace ELTADEX.Services
{
    public class NetworkConnectivityService : INetworkConnectivityService
    {
        /// <summary>
        /// Defer reads IsConnected when someone subscribes, not when this method runs; StartWith
        /// emits that value first, then one value per ConnectivityChanged event, and the handler is
        /// removed on unsubscribe.
        /// </summary>
        public IObservable<bool> IsInternetConnectivityAvailable() =>
            Observable.Defer(() => Observable
                .FromEventPattern<ConnectivityChangedEventArgs>(
                    h => CrossConnectivity.Current.ConnectivityChanged += h,
                    h => CrossConnectivity.Current.ConnectivityChanged -= h)
                .Select(e => e.EventArgs.IsConnected)
                .StartWith(CrossConnectivity.Current.IsConnected));

        public IObservable<bool> IsReachable(string host, int port = 80, int msTimeout = 5000) =>
            Observable.FromAsync(() => CrossConnectivity.Current.IsRemoteReachable(host, port, msTimeout));

        /// <summary>
        /// Ignores the boolean and emits the current connection types on each availability
        /// emission.
        /// </summary>
        public IObservable<IEnumerable<ConnectionType>> InternetConnectivity() =>
            IsInternetConnectivityAvailable().Select(_ => CrossConnectivity.Current.ConnectionTypes);
    }
}
