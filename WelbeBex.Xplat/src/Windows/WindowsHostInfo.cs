/*
 * Describes the Windows host: its version, a device description and identifier read from the
 * registry with the machine name as fallback, and the primary screen's size in WPF's
 * device-independent units and in pixels.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using Microsoft.Win32;

namespace WelbeBex.Xplat.Windows
{
	/// <summary>
	/// What the app runs on, on Windows: the system's version, the machine's maker, model and identifier (from the
	/// registry) and its primary screen.
	/// </summary>
	public class WindowsHostInfo : IHostInfo
	{
		[DllImport("user32.dll")]
		static extern uint GetDpiForSystem();

		public HostOS OperatingSystem => HostOS.Windows;

		public string OperatingSystemVersion => Environment.OSVersion.Version.ToString();

		public string DeviceDescription
		{
			get
			{
				var maker = (Registry.GetValue(@"HKEY_LOCAL_MACHINE\HARDWARE\DESCRIPTION\System\BIOS", "SystemManufacturer", null) as string)?.Trim();
				var model = (Registry.GetValue(@"HKEY_LOCAL_MACHINE\HARDWARE\DESCRIPTION\System\BIOS", "SystemProductName", null) as string)?.Trim();
				// If both values are missing, the text is a single space, which Trim empties, so
				// the machine name is returned.
				var description = $"{maker} {model}".Trim();
				return description.Length > 0 ? description : Environment.MachineName;
			}
		}

		public string DeviceIdentifier => Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Cryptography", "MachineGuid", null) as string ?? Environment.MachineName;

		/// <summary>
		/// At 144 DPI the density is 1.5, so a width of 1280 units gives 1920 pixels.
		/// </summary>
		public float ScreenDensity => GetDpiForSystem() / 96f;

		public float ScreenWidthPoints => (float)SystemParameters.PrimaryScreenWidth;

		public float ScreenHeightPoints => (float)SystemParameters.PrimaryScreenHeight;

		public int ScreenWidthPixels => (int)Math.Round(ScreenWidthPoints * ScreenDensity);

		public int ScreenHeightPixels => (int)Math.Round(ScreenHeightPoints * ScreenDensity);
	}
}
