// Stand-in for Xam.Plugin.Connectivity (not served here): the phone's network state, switched by `network on|off`.
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Threading.Tasks;
using Android.App;
using Plugin.Connectivity.Abstractions;

namespace Plugin.Connectivity.Abstractions
{
    public enum ConnectionType { WiFi }

    public class ConnectivityChangedEventArgs : EventArgs
    {
        public bool IsConnected { get; set; }
    }

    public interface IConnectivity
    {
        bool IsConnected { get; }
        IEnumerable<ConnectionType> ConnectionTypes { get; }
        event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged;
        Task<bool> IsRemoteReachable(string host, int port = 80, int msTimeout = 5000);
    }
}

namespace Plugin.Connectivity
{
    public static class CrossConnectivity
    {
        public static IConnectivity Current { get; } = new ConnectivityImplementation();
    }

    class ConnectivityImplementation : IConnectivity
    {
        public ConnectivityImplementation()
        {
            Screen.NetworkChanged += on => ConnectivityChanged?.Invoke(this, new ConnectivityChangedEventArgs { IsConnected = on });
        }

        public bool IsConnected => Screen.NetworkOn;
        /// <summary>
        /// While the phone's network is on, this always reports WiFi alone, where the plugin
        /// reports the kinds of connection the device really has, such as cellular or ethernet.
        /// </summary>
        public IEnumerable<ConnectionType> ConnectionTypes => IsConnected ? new[] { ConnectionType.WiFi } : new ConnectionType[0];
        public event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged;

        public async Task<bool> IsRemoteReachable(string host, int port = 80, int msTimeout = 5000)
        {
            if (!IsConnected) return false;
            using var client = new TcpClient();
            try
            {
                var connect = client.ConnectAsync(host, port);
                return await Task.WhenAny(connect, Task.Delay(msTimeout)) == connect && client.Connected;
            }
            catch (SocketException)
            {
                return false;
            }
        }
    }
}
