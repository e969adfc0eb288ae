namespace tordaVel.Player.Models
{
    /// <summary>
    /// Advertisements media playlist.
    /// </summary>
    public class AdvertisementsPlaylist : SubscriptionPlaylist
    {
        #region Computed Properties
        /// <summary>
        /// See <see cref="Playlist.Source"/>.
        /// </summary>
        public override MediaSource Source => MediaSource.Advertisement;
        #endregion
    }
}
