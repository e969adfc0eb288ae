/*
 * Fallback platform service that reports the runtime's framework description and a zero version.
 * Setting the clock, creating links and rebooting all throw PlatformNotSupportedException. Free
 * space is found by matching the path against drive root directories on a worker thread.
 */
using Microsoft.Extensions.Logging;
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace tordaVel.Player.Services
{
    /// <summary>
    /// Base implementation of (mostly unsupported) NET-specific services..
    /// </summary>
    public class NETStandardPlatformService : IPlatformService
    {
        public string Name => System.Runtime.InteropServices.RuntimeInformation.FrameworkDescription;

        public Version Version => new Version(0, 0, 0, 0);

        public Task SetSystemClockAsync(ILogger log, DateTimeOffset dateTime)
        {
            // Thrown directly rather than as a faulted task, so the exception reaches the caller
            // at the call itself, before any await.
            throw new PlatformNotSupportedException();
        }

        public Task CreateSymbolicLinkAsync(ILogger log, string targetPath, string linkPath, bool overwrite)
        {
            throw new PlatformNotSupportedException();
        }

        public Task RebootDeviceAsync(ILogger log, TimeSpan delay)
        {
            throw new PlatformNotSupportedException();
        }

        /// <summary>
        /// Get the free space from the specified path.
        /// </summary>
        /// <param name="path">Path on device.</param>
        /// <returns>Size in bytes, or <see cref="long.MaxValue"/>
        /// if unable to detect.</returns>
        public async Task<long> GetFreeStorageSpaceAsync(string path)
        {
            return await Task.Run(() =>
            {
                var drives = DriveInfo.GetDrives();
                // Longest root first, so a path under a nested mount such as "/mnt/data" matches
                // that drive before "/".
                foreach (var drive in drives.OrderByDescending(d => d.RootDirectory.FullName.Length))
                {
                    // A drive reporting zero free space is skipped, letting the next shorter root
                    // that prefixes the path answer instead.
                    if (path.StartsWith(drive.RootDirectory.FullName, StringComparison.InvariantCulture) == true
                        && drive.AvailableFreeSpace > 0)
                    {
                        return drive.AvailableFreeSpace;
                    }
                }

                // Reached when no root prefixes the path, for example a relative path like
                // "data/file".
                return long.MaxValue;
            });
        }
    }
}
