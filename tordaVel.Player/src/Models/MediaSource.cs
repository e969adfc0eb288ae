namespace tordaVel.Player.Models
{
	/// <summary>
	/// Where a playlist comes from.
	/// </summary>
	public enum MediaSource
	{
		/// <summary>
		/// Zero, so it is the value of an unset MediaSource.
		/// </summary>
		Unknown,
		Subscription,
		Advertisement,
		Recurrent,
		Custom,
		Favourites,
		Skipped,
		MusicLibrarySongs
	}
}
