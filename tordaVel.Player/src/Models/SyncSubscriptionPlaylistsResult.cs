/*
 * Immutable result of a subscription playlist sync. It pairs the playlists that were newly added
 * with whether the local database was changed, both held as passed in.
 */
using System.Collections.Generic;

namespace tordaVel.Player.Models
{
	public class SyncSubscriptionPlaylistsResult
    {
		public SyncSubscriptionPlaylistsResult(IEnumerable<SubscriptionPlaylist> newPlaylists, bool databaseWasModified)
        {
			this.NewPlaylists = newPlaylists;
			this.DatabaseWasModified = databaseWasModified;
        }
		
		public IEnumerable<SubscriptionPlaylist> NewPlaylists { get; }
		public bool DatabaseWasModified { get; }
    }
}
