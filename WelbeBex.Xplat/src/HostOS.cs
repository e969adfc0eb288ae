/*
 * Host operating systems, with Unknown as the first value.
 */
namespace WelbeBex.Xplat
{
	public enum HostOS
	{
		Unknown,
		Android,
		iOS,
		macOS,
		Windows,
		Linux,
	}
}
