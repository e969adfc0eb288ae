/*
 * Derives application-wide values from IApplication: a user-agent string describing the app,
 * device, platform, runtime, screen and time zone, and the logs and media directories, each
 * created under the data or cache directory whenever its path is asked for.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using tordaVel.Player.Services;

namespace tordaVel.Player
{
    public static class IApplication_Extensions
    {
        public static string UserAgent(this IApplication application, IHardwareInfo hardware, IPlatformService platform)
        {
            // The entry assembly's target framework name, tagged with WPF, is preferred; with no
            // entry assembly or attribute, the runtime's own description is used.
            var targetFramework = Assembly.GetEntryAssembly()?.GetCustomAttribute<TargetFrameworkAttribute>()?.FrameworkName;
            string runtimeFramework = targetFramework == null ? null : $"{targetFramework},WPF";
            if (string.IsNullOrWhiteSpace(runtimeFramework)) runtimeFramework = RuntimeInformation.FrameworkDescription;

            // Density is written with two decimals, so 1.5 appears as "1.50".
            var userAgent = $"tordaVel/{application.Version} ({hardware.DeviceDescription}; {platform.Name} {platform.Version}; Runtime {runtimeFramework}; Screen size {hardware.ScreenWidthPixels}x{hardware.ScreenHeightPixels}; density {hardware.ScreenDensity:0.00}; TimeZone [{TimeZoneInfo.Local.Id}])";
            return userAgent;
        }

        public static string LogsDirectory(this IApplication application)
        {
            return new DirectoryInfo(Path.Combine(application.DataDirectory(), "Logs")).EnsureDirectory();
        }

        /// <summary>
        /// Where the downloaded audio of the subscription's media is kept: a file per media, named by its ID.
        /// </summary>
        public static string MediaDirectory(this IApplication application)
        {
            return new DirectoryInfo(Path.Combine(application.CacheDirectory(), "Media")).EnsureDirectory();
        }
    }
}
