/*
 * Read-only host details: operating system and version, device description and identifier, screen
 * density, and screen size in points and pixels.
 */
namespace WelbeBex.Xplat
{
	public interface IHostInfo
	{
		HostOS OperatingSystem { get; }
		string OperatingSystemVersion { get; }
		string DeviceDescription { get; }
		string DeviceIdentifier { get; }

		float ScreenDensity { get; }
		float ScreenWidthPoints { get; }
		float ScreenHeightPoints { get; }
		int ScreenWidthPixels { get; }
		int ScreenHeightPixels { get; }
	}
}
