using System.Threading.Tasks;
using tordaVel.API.Models;

namespace tordaVel.Player.Services
{
    /// <summary>
    /// Gives the state the player reports about itself as a device ping.
    /// </summary>
    public interface IDevicePingService
    {
        /// <summary>
        /// A ping of the device's state now: what it plays, its time and its addresses.
        /// </summary>
        Task<DevicePing> CreateDevicePingAsync();
    }
}
