/*
 * Builds a DevicePing snapshot of this device: its ID, its local time, what the playback engine is
 * playing, the server's time when that can be fetched, and the MAC and IPv4 address of one network
 * interface. A failure to fetch the server time is logged and leaves ServerTimestamp unset, and
 * the ping is still returned.
 */
using System;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using tordaVel.API.Models;

namespace tordaVel.Player.Services
{
    /// <summary>
    /// Pings of the device's state: its ID, its clock and the server's, what it plays, and the MAC and IP address of the
    /// network interface it reaches the network through. (The server sees the external address the ping comes from.)
    /// </summary>
    public class DevicePingService : IDevicePingService
    {
        public DevicePingService(ILogger<DevicePingService> log, ISettingsService settings, IAPIClient api)
        {
            Log = log;
            Settings = settings;
            API = api;
        }

        ILogger Log { get; }
        ISettingsService Settings { get; }
        IAPIClient API { get; }

        public async Task<DevicePing> CreateDevicePingAsync()
        {
            var ping = new DevicePing
            {
                UDID = Settings.DeviceID,
                DeviceTimestamp = DateTimeOffset.Now,
                Playing = PlaybackEngine.Instance.IsPlaying,
                MediaID = PlaybackEngine.Instance.CurrentMedia?.ID,
            };

            try
            {
                // The server time request is given ten seconds before it is cancelled.
                using var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(10));
                ping.ServerTimestamp = await API.GetServerTimestampAsync(timeout.Token);
            }
            catch (Exception ex)
            {
                Log.Warning("Couldn't get the server's time for the ping.", ex);
            }

            // Only interfaces that are up and not loopback are considered; those with a gateway
            // come first. When none qualifies, the MAC and IP stay unset.
            var networkInterface = NetworkInterface.GetAllNetworkInterfaces()
                .Where(i => i.OperationalStatus == OperationalStatus.Up && i.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                .OrderByDescending(i => i.GetIPProperties().GatewayAddresses.Count > 0)
                .FirstOrDefault();
            if (networkInterface != null)
            {
                // The address bytes become two-digit upper-case hex pairs joined by colons, such
                // as 0A:1B:2C:3D:4E:5F.
                ping.MACAddress = string.Join(":", networkInterface.GetPhysicalAddress().GetAddressBytes().Select(b => b.ToString("X2")));
                // First IPv4 unicast address; null when the interface has only IPv6 addresses.
                ping.InternalIP = networkInterface.GetIPProperties().UnicastAddresses
                    .FirstOrDefault(a => a.Address.AddressFamily == AddressFamily.InterNetwork)?.Address.ToString();
            }

            return ping;
        }
    }
}
