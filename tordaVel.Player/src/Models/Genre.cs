/*
 * Represents a music genre by ID and name, with lookups of its artists, albums and songs and
 * static lookups of all genres or one genre by name. Each method resolves the database service
 * from App.ServiceProvider and runs the async query to completion with AsyncContext.Run, so
 * callers block until results arrive. Nothing is cached, and every call queries again.
 */
using System.Collections.Generic;
using System.Linq;
using Nito.AsyncEx;

namespace tordaVel.Player.Models
{
	public class Genre
	{
		public Genre(int id, string name)
		{
			ID = id;
			Name = name;
		}

		/// <summary>
		/// Stored as a long although the constructor takes an int, so every value widens without
		/// loss.
		/// </summary>
		public long ID { get; }
		public string Name { get; }

		public List<Artist> GetArtists()
		{
			var databaseService = (Services.IDatabaseService)App.ServiceProvider.GetService(typeof(Services.IDatabaseService));
			return AsyncContext.Run(() => databaseService.GetArtistsForGenreAsync(this)).ToList();
		}

		public List<Album> GetAlbums()
		{
			var databaseService = (Services.IDatabaseService)App.ServiceProvider.GetService(typeof(Services.IDatabaseService));
			return AsyncContext.Run(() => databaseService.GetAlbumsForGenreAsync(this)).ToList();
		}

		public List<ISong> GetSongs()
		{
			var databaseService = (Services.IDatabaseService)App.ServiceProvider.GetService(typeof(Services.IDatabaseService));
			return AsyncContext.Run(() => databaseService.GetSongsForGenreAsync(this)).ToList();
		}

		public static List<Genre> GetAll()
		{
			var databaseService = (Services.IDatabaseService)App.ServiceProvider.GetService(typeof(Services.IDatabaseService));
			return AsyncContext.Run(() => databaseService.GetAllGenresAsync()).ToList();
		}

		public static Genre GetByName(string name)
		{
			var databaseService = (Services.IDatabaseService)App.ServiceProvider.GetService(typeof(Services.IDatabaseService));
			return AsyncContext.Run(() => databaseService.GetGenreByNameAsync(name));
		}
	}
}
