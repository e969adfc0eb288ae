using Microsoft.Extensions.Logging;
using System;
using System.Runtime.InteropServices;
using System.Threading.Tasks;

namespace tordaVel.Player.Services
{
    /// <summary>
    /// Base implementation of Darwin (macOS) specific services.
    /// </summary>
    /// <see href="https://github.com/dotnet/maui/blob/main/src/Essentials/src/DeviceInfo/DeviceInfo.iOS.tvOS.watchOS.macOS.cs"/>
    public abstract class DarwinPlatformService : IPlatformService
    {
        public abstract string Name { get; }

        public abstract Version Version { get; }

        public abstract Task SetSystemClockAsync(ILogger log, DateTimeOffset dateTime);

        public abstract Task CreateSymbolicLinkAsync(ILogger log, string targetPath, string linkPath, bool overwrite);

        public abstract Task RebootDeviceAsync(ILogger log, TimeSpan delay);

        [DllImport("/usr/lib/libSystem.dylib", EntryPoint = "sysctlbyname", CharSet = CharSet.Ansi)]
        static extern int sysctlbyname([MarshalAs(UnmanagedType.LPStr)] string property,
           IntPtr output, IntPtr oldLen, IntPtr newp, uint newlen);

        /// <summary>
        /// Get the free space from the specified path.
        /// </summary>
        /// <param name="path">Path on device.</param>
        /// <returns>A task that faults with <see cref="PlatformNotSupportedException"/>.</returns>
        public virtual async Task<long> GetFreeStorageSpaceAsync(string path)
        {
            // Awaited first so the exception faults the returned task instead of being thrown by
            // the call itself.
            await Task.CompletedTask;
            throw new PlatformNotSupportedException();
        }

        /// <summary>
        /// 〔 <paramref name="property"/> 〕string from sysctl() returns string
        /// </summary>
        /// <param name="property">represents a property in string</param>
        /// <returns>string</returns>
        public static string GetSystemProperty(string property)
        {
            IntPtr length = Marshal.AllocHGlobal(IntPtr.Size);
            // With no output buffer, sysctlbyname writes the value's size into length; the second
            // call fills a buffer of that size.
            var result = sysctlbyname(property, IntPtr.Zero, length, IntPtr.Zero, 0);
            IntPtr buffer = Marshal.AllocHGlobal(Marshal.ReadIntPtr(length));
            result = sysctlbyname(property, buffer, length, IntPtr.Zero, 0);
            // Read as a null-terminated ANSI string, so only string properties give a meaningful
            // value.
            var value = Marshal.PtrToStringAnsi(buffer);
            // Both unmanaged buffers are freed before returning.
            Marshal.FreeHGlobal(buffer);
            Marshal.FreeHGlobal(length);
            return value;
        }
    }
}
