/*
 * A downloaded subscription song, playable while its file exists; in search it shows its title,
 * with its artist as description and a thumbnail.
 */
using System.IO;

namespace tordaVel.Player.Models
{
    public class SubscriptionSong : BaseSubscriptionSong, ISearchable
    {
        public override bool IsPlayable => File.Exists(URL.LocalPath);

        string ISearchable.Title => this.Title;
        string ISearchable.Description => this.Artist;
        bool ISearchable.HasThumbnail => true;
    }
}
