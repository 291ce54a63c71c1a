// Stand-in for the vendor's network wrapper: connectivity from the machine's network interfaces.
using System.Net.NetworkInformation;
using Windows.Networking.Connectivity;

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
        /// The connectivity of the Windows.Networking.Connectivity stand-in's internet profile.
        /// </summary>
        public NetworkConnectivity GetNetworkConnectivity()
        {
            try
            {
                ConnectionProfile profile = NetworkInformation.GetInternetConnectionProfile();
                if (profile == null)
                {
                    return NetworkConnectivity.None;
                }
                return profile.GetNetworkConnectivityLevel() == NetworkConnectivityLevel.InternetAccess
                    ? NetworkConnectivity.InternetAccess : NetworkConnectivity.LocalAccess;
            }
            catch (NetworkInformationException)
            {
                // The interfaces cannot be read: no network known.
                return NetworkConnectivity.None;
            }
        }
    }
}
