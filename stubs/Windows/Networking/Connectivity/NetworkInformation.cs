// Stand-in for WinRT Windows.Networking.Connectivity: connectivity read from this machine's network
// interfaces (System.Net.NetworkInformation); their change events raise NetworkStatusChanged.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using Evritra.Modern.Utilities.Services.Logging;

namespace Windows.Networking.Connectivity
{
    public delegate void NetworkStatusChangedEventHandler(object sender);

    public enum NetworkConnectivityLevel
    {
        None = 0,
        LocalAccess = 1,
        ConstrainedInternetAccess = 2,
        InternetAccess = 3
    }

    public static class NetworkInformation
    {
        private static readonly object sync = new object();
        private static NetworkStatusChangedEventHandler networkStatusChanged;
        private static bool hooked;

        /// <summary>
        /// Raised on a background thread whenever an address or the availability of the network
        /// changes. The system events are hooked on the first subscription.
        /// </summary>
        public static event NetworkStatusChangedEventHandler NetworkStatusChanged
        {
            add
            {
                lock (sync)
                {
                    networkStatusChanged += value;
                    if (!hooked)
                    {
                        hooked = true;
                        try
                        {
                            NetworkChange.NetworkAddressChanged += (s, e) => Raise();
                            NetworkChange.NetworkAvailabilityChanged += (s, e) => Raise();
                        }
                        catch (Exception ex)
                        {
                            Logger.Log(Logger.LogSeverity.Warning, "NetworkInformation: network change events unavailable: {0}", ex.Message);
                        }
                    }
                }
            }
            remove
            {
                lock (sync)
                {
                    networkStatusChanged -= value;
                }
            }
        }

        /// <summary>
        /// Returns null when no interface other than loopback is up.
        /// </summary>
        public static ConnectionProfile GetInternetConnectionProfile()
        {
            var interfaces = UpInterfaces().ToList();
            return interfaces.Count == 0 ? null : new ConnectionProfile(interfaces);
        }

        private static IEnumerable<NetworkInterface> UpInterfaces()
        {
            return NetworkInterface.GetAllNetworkInterfaces().Where(n =>
                n.NetworkInterfaceType != NetworkInterfaceType.Loopback && n.OperationalStatus == OperationalStatus.Up);
        }

        private static void Raise()
        {
            NetworkStatusChangedEventHandler handler;
            lock (sync)
            {
                handler = networkStatusChanged;
            }
            if (handler != null)
            {
                handler(null);
            }
        }
    }

    public sealed class ConnectionProfile
    {
        private readonly List<NetworkInterface> interfaces;

        internal ConnectionProfile(List<NetworkInterface> interfaces)
        {
            this.interfaces = interfaces;
        }

        /// <summary>
        /// InternetAccess when one of the profile's interfaces is still up and has a default
        /// gateway, LocalAccess when they are up without one, None when all went down.
        /// </summary>
        public NetworkConnectivityLevel GetNetworkConnectivityLevel()
        {
            var up = interfaces.Where(n => n.OperationalStatus == OperationalStatus.Up).ToList();
            if (up.Count == 0)
            {
                return NetworkConnectivityLevel.None;
            }
            bool hasGateway = up.Any(n => n.GetIPProperties().GatewayAddresses.Any(g =>
                g.Address != null && !g.Address.Equals(IPAddress.Any) && !g.Address.Equals(IPAddress.IPv6Any)));
            return hasGateway ? NetworkConnectivityLevel.InternetAccess : NetworkConnectivityLevel.LocalAccess;
        }
    }
}
