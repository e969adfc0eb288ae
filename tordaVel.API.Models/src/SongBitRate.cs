namespace tordaVel.API.Models
{
	/// <summary>
	/// The bit rate of a song's audio file, in kbps.
	/// </summary>
	public enum SongBitRate
	{
		/// <summary>
		/// Member values are the kbps figures themselves, and the playback path helpers use them as
		/// folder names.
		/// </summary>
		BitRate128 = 128,
		BitRate256 = 256
	}
}
