namespace tordaVel.Player.Models
{
	/// <summary>
	/// An artist of the songs in the library.
	/// </summary>
	public class Artist : ISearchable
	{
		public Artist(string name)
		{
			Name = name;
		}

		public string Name { get; }

		string ISearchable.Title => Name;
		/// <summary>
		/// An artist result has no description or thumbnail.
		/// </summary>
		string ISearchable.Description => null;
		bool ISearchable.HasThumbnail => false;
	}
}
