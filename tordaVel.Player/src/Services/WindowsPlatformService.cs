/*
 * Implements the platform service for Windows by calling Win32 functions through P/Invoke, running
 * wmic, shutdown and sc as shell commands, and handing free-space queries to a
 * NETStandardPlatformService created in the constructor. The async operations wrap blocking native
 * calls in Task.Run and turn a false native result into a Win32Exception carrying the last Win32
 * error. Version is computed synchronously by blocking on background WMI and registry work.
 * GetFreeStorageSpaceAsync first canonicalises its path through a temporary file before asking the
 * shared service.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Microsoft.Win32;

namespace tordaVel.Player.Services
{
	public class WindowsPlatformService : IPlatformService
	{
		public WindowsPlatformService(ILogger<WindowsPlatformService> log)
		{
			Log = log;
			NETStandardPlatformService = new NETStandardPlatformService();
		}

		private ILogger Log { get; }
		private NETStandardPlatformService NETStandardPlatformService { get; }
		public string Name => "Windows";

		/// <summary>
		/// Blocks the calling thread on a CountdownEvent until the background task signals in its
		/// finally block, so the wait ends even when the work throws. Such an exception is not
		/// rethrown here, and a still-null result becomes 0.0.0.0.
		/// </summary>
		public Version Version => Once<Version>.Get(() =>
		{
			Version version = null;
			var signal = new CountdownEvent(1);
			Task.Run(async () =>
			{
				try
				{
					// A failed WMI query yields null, which becomes the unparseable "Unknown", so
					// the runtime's OSVersion is used instead.
					if (!Version.TryParse(await GetWMIPropertyAsync("os", "version") ?? "Unknown", out version))
					{
						version = Environment.OSVersion.Version;
					}
					// Versions parsed from three parts, such as 10.0.19045, have Revision -1, so
					// the update build revision from the registry is appended: with UBR 3803 this
					// gives 10.0.19045.3803.
					if (version.Revision < 1)
					{
						// Get UBR...?
						const string key = "HKEY_LOCAL_MACHINE\\Software\\Microsoft\\Windows NT\\CurrentVersion";
						var UBR = (int)Registry.GetValue(key, "UBR", 0);
						version = new Version(version.Major, version.Minor, version.Build, UBR);
					}
				}
				finally
				{
					signal.Signal();
				}
			});
			signal.Wait();
			return version ?? new Version(0, 0, 0, 0);
		});

		public async Task SetSystemClockAsync(ILogger log, DateTimeOffset dateTime)
		{
			await Task.Run(() =>
			{
				var systemTime = new SYSTEMTIME();
				// SetSystemTime takes UTC, so the offset is normalised first; wDayOfWeek is left
				// zero, which SetSystemTime ignores.
				var utcTime = dateTime.ToUniversalTime();
				systemTime.wYear = (short)utcTime.Year;
				systemTime.wMonth = (short)utcTime.Month;
				systemTime.wDay = (short)utcTime.Day;
				systemTime.wHour = (short)utcTime.Hour;
				systemTime.wMinute = (short)utcTime.Minute;
				systemTime.wSecond = (short)utcTime.Second;

				bool hasSucceeded = SetSystemTime(ref systemTime);
				if (hasSucceeded)
				{
					log.Info($"System clock set - new time is {DateTimeOffset.Now}.");
				}
				else
				{
					// SetLastError = true on the import is what makes this code refer to the
					// failed SetSystemTime call.
					int errorCode = Marshal.GetLastWin32Error();
					throw new Win32Exception(errorCode);
				}
			});
		}

		public async Task CreateSymbolicLinkAsync(ILogger log, string targetPath, string linkPath, bool overwrite)
		{
			await Task.Run(() =>
			{
				log.Info($"Creating symbolic link at '{linkPath}', pointing to '{targetPath}'...");

				// The target must already exist because its kind decides the link flag below.
				if (!File.Exists(targetPath) && !Directory.Exists(targetPath))
				{
					throw new Exception($"targetPath '{targetPath}' does not exist.");
				}

				// Without overwrite, an existing entry at linkPath makes the native call fail and
				// surface as a Win32Exception; with it, a directory there is deleted recursively.
				if (overwrite)
				{
					if (File.Exists(linkPath))
					{
						log.Info("Removing existing filesystem entry at link path...");
						File.Delete(linkPath);
					}
					else if (Directory.Exists(linkPath))
					{
						log.Info("Removing existing filesystem entry at link path...");
						Directory.Delete(linkPath, true);
					}
				}

				var directoryLink = Directory.Exists(targetPath);
				// Flag 1 is SYMBOLIC_LINK_FLAG_DIRECTORY, needed for links to directories; 0
				// creates a file link.
				bool hasSucceeded = CreateSymbolicLinkW(linkPath, targetPath, directoryLink ? 1 : 0);
				if (hasSucceeded)
				{
					log.Info("Successfully created symbolic link.");
				}
				else
				{
					int errorCode = Marshal.GetLastWin32Error();
					throw new Win32Exception(errorCode);
				}
			});
		}

		public async Task RebootDeviceAsync(ILogger log, TimeSpan delay)
		{
			// On ARM the whole device restarts via shutdown's own timer (/r restart, /f
			// force-close apps); elsewhere the method waits out the delay itself and only restarts
			// the named Windows service, pausing 10 seconds between stop and start.
			if (RuntimeInformation.OSArchitecture == Architecture.Arm)
			{
				log.Info($"Attempting to reboot device in {delay.TotalSeconds} seconds.");
				await Shell.ExecuteAsync("shutdown", $"/r /f /t {(int)delay.TotalSeconds}", Log);
			}
			else
			{
				log.Info($"Attempting to restart service in {delay.TotalSeconds} seconds.");
				await Task.Delay(delay);
				await Shell.ExecuteAsync("cmd", "/c sc stop \"tordaVel Headless Service\" && timeout 10 && sc start \"tordaVel Headless Service\"", Log);
			}
		}

		public async Task<long> GetFreeStorageSpaceAsync(string path)
		{
			try
			{
				// If resolution throws, the original path is kept because the assignment never
				// happened, so the free-space query still runs.
				path = GetResolvedDirectoryPath(path);
			}
			catch (Exception ex)
			{
				Log.Error($"Failed to resolve directory path '{path}'.", ex);
			}
			return await NETStandardPlatformService.GetFreeStorageSpaceAsync(path);
		}

		#region Platform Specific Features

		/// <summary>
		/// CharSet.Auto selects the Unicode entry point on current Windows, matching the LPTStr
		/// buffer.
		/// </summary>
		[DllImport("Kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
		private static extern uint GetFinalPathNameByHandle(IntPtr hFile, [MarshalAs(UnmanagedType.LPTStr)] StringBuilder lpszFilePath, uint cchFilePath, uint dwFlags);

		[DllImport("kernel32", SetLastError = true)]
		private static extern bool SetSystemTime(ref SYSTEMTIME st);

		[DllImport("kernel32", CharSet = CharSet.Unicode, SetLastError = true)]
		private static extern bool CreateSymbolicLinkW(string lpSymlinkFileName, string lpTargetFileName, int dwFlags);

		[DllImport("user32")]
		private static extern int GetSystemMetrics(int nIndex);

		[DllImport("gdi32")]
		private static extern int GetDeviceCaps(IntPtr hdc, int nIndex);
		private enum DeviceCap
		{
			VERTRES = 10,
			DESKTOPVERTRES = 117
		}

		/// <summary>
		/// Field order mirrors the Win32 SYSTEMTIME layout of eight 16-bit values, which passing it
		/// by ref to SetSystemTime relies on.
		/// </summary>
		public struct SYSTEMTIME
		{
			public short wYear;
			public short wMonth;
			public short wDayOfWeek;
			public short wDay;
			public short wHour;
			public short wMinute;
			public short wSecond;
			public short wMilliseconds;
		}

		// This only exists because I'm too lazy to correctly parse the output from `wmic os get version`.
		// wmic outputs in a user locale format that is hard to deal with, but `/format:list` seems to do the
		// trick.
		internal static async Task<string> GetWMIPropertyAsync(string alias, string property)
		{
			try
			{
				// The list format prints name=value lines instead of a locale-dependent table; the
				// call is capped at five seconds.
				var result = await Shell.ExecuteAsync("wmic", $"{alias} get {property} /format:list", maximumTime: TimeSpan.FromSeconds(5));
				var output = result.Output;
				if (output != null)
				{
					foreach (var line in output.Split('\n'))
					{
						if (line.StartsWith(property, StringComparison.OrdinalIgnoreCase))
						{
							// RemoveEmptyEntries means "Version=" yields one part and is skipped,
							// while "Version=10.0.19045\r" yields two, and the trim strips the
							// carriage return left by splitting on newline only.
							var parts = line.Split(new char[] { '=' }, StringSplitOptions.RemoveEmptyEntries);
							if (parts.Length == 2)
							{
								var value = parts[1].Trim();
								if (value == "")
								{
									value = null;
								}
								return value;
							}
						}
					}
				}
			}
			catch (Win32Exception)
			{
			}
			// A Win32Exception from running wmic, no matching line, or no output all give null.
			return null;
		}

		/// <summary>
		/// Opens a randomly named temporary file inside the directory and asks Windows for the
		/// final path of its handle, so junctions and symbolic links in directoryPath are resolved
		/// to the real location.
		/// </summary>
		private static string GetResolvedDirectoryPath(string directoryPath)
		{
			// https://github.com/Microsoft/vscode/issues/3980
			string tempFilePath = Path.Combine(directoryPath, $"{Guid.NewGuid()}.tmp");
			string resolvedDirectoryPath = null;
			using (var fs = File.OpenWrite(tempFilePath))
			{
				var builder = new StringBuilder(1024);
				// dwFlags 0 requests the normalized path with a drive-letter volume name, which
				// comes back with the \\?\ prefix; for example \\?\D:\data\x.tmp becomes
				// D:\data\x.tmp below.
				var bytesReceived = GetFinalPathNameByHandle(fs.SafeFileHandle.DangerousGetHandle(), builder, 1024, 0);

				string filePath = builder.ToString().Trim();

				const string UNCPrefix = @"\\?\";
				if (filePath.StartsWith(UNCPrefix))
					filePath = filePath.Substring(UNCPrefix.Length);

				resolvedDirectoryPath = filePath;
			}
			// Deletion failures are swallowed, so a leftover .tmp file can remain but never blocks
			// the result.
			try
			{
				File.Delete(tempFilePath);
			}
			catch { }

			return resolvedDirectoryPath;
		}

		#endregion
	}
}
