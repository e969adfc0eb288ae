/*
 * Play is zero, so a default event value reads as Play.
 */
namespace tordaVel.Player.Models
{
	public enum PlaybackEventType
	{
		Play,
		Pause
	}
}
