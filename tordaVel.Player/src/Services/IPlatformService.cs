using System;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;

namespace tordaVel.Player.Services
{
    /// <summary>
    /// What the operating system does for the player.
    /// </summary>
    public interface IPlatformService
    {
        string Name { get; }
        Version Version { get; }

        /// <summary>
        /// These two may throw PlatformNotSupportedException where the platform cannot do the job.
        /// </summary>
        Task SetSystemClockAsync(ILogger log, DateTimeOffset dateTime);
        Task RebootDeviceAsync(ILogger log, TimeSpan delay);
        /// <summary>
        /// Free bytes on the drive holding the path, or long.MaxValue when that is unknown.
        /// </summary>
        Task<long> GetFreeStorageSpaceAsync(string path);
    }
}
