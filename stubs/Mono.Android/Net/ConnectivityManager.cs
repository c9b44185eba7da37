// Stand-in for Android.Net.ConnectivityManager (Mono.Android, not served here): DefaultNetworkActive fires
// when the phone's network comes on (`network on`) or when raised.
using System;
using Android.App;

namespace Android.Net
{
    public class ConnectivityManager
    {
        public ConnectivityManager() { Screen.NetworkChanged += on => { if (on) RaiseDefaultNetworkActive(); }; }

        public event EventHandler DefaultNetworkActive;
        public void RaiseDefaultNetworkActive() => DefaultNetworkActive?.Invoke(this, EventArgs.Empty);
    }
}
