namespace tordaVel.Player.Services
{
    /// <summary>
    /// The items of the main window's menu.
    /// </summary>
    public enum MenuItem
    {
        /// <summary>
        /// The values are numbered from 0 in this order, so inserting one in the middle renumbers
        /// the rest.
        /// </summary>
        Playlists,
        Songs,
        Genres,
        Favourites,
        Artists,
        Albums,
        BPM,
        Skipped,
        Downloads,
        Account,
        Preferences,
        Contact,
        About
    }
}
