// Stand-in for Microsoft.Maui.Networking's Connectivity: the device is online unless it says otherwise
// (Connectivity.SetNetworkAccess), which raises ConnectivityChanged.
using System;

namespace Microsoft.Maui.Networking
{
    public enum NetworkAccess
    {
        Unknown = 0,
        None = 1,
        Local = 2,
        ConstrainedInternet = 3,
        Internet = 4,
    }

    public class ConnectivityChangedEventArgs : EventArgs
    {
        public ConnectivityChangedEventArgs(NetworkAccess access) => this.NetworkAccess = access;

        public NetworkAccess NetworkAccess { get; }
    }

    public static class Connectivity
    {
        public static event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged;

        /// <summary>
        /// This starts at Internet and changes only through SetNetworkAccess, whereas MAUI reads it
        /// from the device's connectivity state.
        /// </summary>
        public static NetworkAccess NetworkAccess { get; private set; } = NetworkAccess.Internet;

        public static void SetNetworkAccess(NetworkAccess access)
        {
            if (access == NetworkAccess)
            {
                return;
            }

            NetworkAccess = access;
            ConnectivityChanged?.Invoke(null, new ConnectivityChangedEventArgs(access));
        }
    }
}
