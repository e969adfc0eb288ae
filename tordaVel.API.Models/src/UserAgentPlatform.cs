/*
 * Unknown is set to zero, so an unset platform reads as Unknown.
 */
namespace tordaVel.API.Models
{
	public enum UserAgentPlatform
	{
		Unknown = 0,
		iOS,
		Android,
		Windows,
		macOS,
		Linux,
		ChromeOS,
		Headless,
		Sonos
	}
}
