namespace tordaVel.Player.Models
{
	/// <summary>
	/// Something a search can find: an artist, album, song or playlist, as a search result shows it.
	/// </summary>
	public interface ISearchable
	{
		string Title { get; }
		string Description { get; }
		bool HasThumbnail { get; }
	}
}
