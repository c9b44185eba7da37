/*
 * Exposes network checks as observables, from general availability to a single host and the
 * current connection types.
 */
using System;
using System.Collections.Generic;
using Plugin.Connectivity.Abstractions;

namespace ELTADEX
{
    public interface INetworkConnectivityService
    {
        IObservable<bool> IsInternetConnectivityAvailable();
        /// <summary>
        /// By default it probes port 80 and waits up to 5000 ms.
        /// </summary>
        IObservable<bool> IsReachable(string host, int port = 80, int msTimeout = 5000);
        IObservable<IEnumerable<ConnectionType>> InternetConnectivity();
    }
}
