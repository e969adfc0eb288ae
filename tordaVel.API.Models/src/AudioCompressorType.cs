/*
 * None is the first value, zero, and so the default for fields.
 */
namespace tordaVel.API.Models
{
	public enum AudioCompressorType
	{
		None,
		MTAudioProcessingTap,
		Superpowered,
		AVPlayer,
		CSCore,
		ChromeOS,
		VLC
	}
}
