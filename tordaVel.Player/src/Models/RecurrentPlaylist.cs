/*
 * A subscription playlist that differs only by reporting MediaSource.Recurrent as its source.
 */
namespace tordaVel.Player.Models
{
	public class RecurrentPlaylist : SubscriptionPlaylist
	{
		public override MediaSource Source => MediaSource.Recurrent;
	}
}
