// Stand-in for the vendor's network wrapper: connectivity from System.Net.NetworkInformation.
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;

namespace Evritra.Modern.Utilities.Services.Wrappers.Network
{
    /// <summary>
    /// Internet and InternetAccess are two names for the same state.
    /// </summary>
    public enum NetworkConnectivity
    {
        None,
        LocalAccess,
        InternetAccess,
        Internet = InternetAccess,
    }

    public interface INetworkAgent
    {
        NetworkConnectivity GetNetworkConnectivity();
    }

    public class NetworkAgent : INetworkAgent
    {
        /// <summary>
        /// An up, non-loopback interface with a default gateway gives InternetAccess; one without a
        /// gateway gives LocalAccess; none gives None.
        /// </summary>
        public NetworkConnectivity GetNetworkConnectivity()
        {
            NetworkConnectivity result = NetworkConnectivity.None;
            try
            {
                foreach (NetworkInterface nic in NetworkInterface.GetAllNetworkInterfaces())
                {
                    if (nic.OperationalStatus != OperationalStatus.Up || nic.NetworkInterfaceType == NetworkInterfaceType.Loopback)
                    {
                        continue;
                    }
                    result = NetworkConnectivity.LocalAccess;
                    if (nic.GetIPProperties().GatewayAddresses.Any(g => g.Address != null && !g.Address.Equals(IPAddress.Any) && !g.Address.Equals(IPAddress.IPv6Any)))
                    {
                        return NetworkConnectivity.InternetAccess;
                    }
                }
            }
            catch (NetworkInformationException)
            {
                // The interfaces cannot be read: no network known.
            }
            return result;
        }
    }
}
