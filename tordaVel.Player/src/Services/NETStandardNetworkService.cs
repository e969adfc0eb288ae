/*
 * Classifies the device's network access by inspecting, on every read, the interfaces that are up,
 * are not loopback and have at least one gateway address. Wired kinds win over Wi-Fi and Wi-Fi
 * over cellular, so with Ethernet and Wi-Fi both up the result is ViaWired.
 */
using System.Linq;
using System.Net.NetworkInformation;

namespace tordaVel.Player.Services
{
    /// <summary>
    /// How the device reaches the network, from its network interfaces that are up and have a gateway.
    /// </summary>
    public class NETStandardNetworkService : INetworkService
    {
        public NetworkReachability Reachability
        {
            get
            {
                var interfaces = NetworkInterface.GetAllNetworkInterfaces()
                    .Where(i => i.OperationalStatus == OperationalStatus.Up && i.NetworkInterfaceType != NetworkInterfaceType.Loopback && i.GetIPProperties().GatewayAddresses.Count > 0)
                    .Select(i => i.NetworkInterfaceType)
                    .ToList();

                if (interfaces.Any(type => type == NetworkInterfaceType.Ethernet || type == NetworkInterfaceType.GigabitEthernet || type == NetworkInterfaceType.FastEthernetT || type == NetworkInterfaceType.FastEthernetFx))
                    return NetworkReachability.ViaWired;
                if (interfaces.Contains(NetworkInterfaceType.Wireless80211))
                    return NetworkReachability.ViaWiFi;
                if (interfaces.Contains(NetworkInterfaceType.Wwanpp) || interfaces.Contains(NetworkInterfaceType.Wwanpp2))
                    return NetworkReachability.ViaCellular;
                // An interface of any other kind that still has a gateway is reported as wired;
                // only an empty list means not reachable.
                return interfaces.Count > 0 ? NetworkReachability.ViaWired : NetworkReachability.NotReachable;
            }
        }
    }
}
