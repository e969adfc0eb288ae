/*
 * One shared, read-only playlist of music library songs, created by the static constructor and
 * reached through Instance. The first read of Items loads the songs from the database, blocking
 * through AsyncContext.Run. The result is cached and returned on every later read.
 */
using System.Collections.Generic;
using System.Linq;
using Nito.AsyncEx;

namespace tordaVel.Player.Models
{
	public class MusicLibrarySongsPlaylist : DynamicPlaylist
	{
		public const string MusicLibrarySongsPlaylistKey = "MusicLibrarySongsPlaylist";

		private static readonly MusicLibrarySongsPlaylist instance;

		static MusicLibrarySongsPlaylist()
		{
			instance = new MusicLibrarySongsPlaylist();
		}

		MusicLibrarySongsPlaylist() : base(MusicLibrarySongsPlaylistKey, "Music library songs", new List<IAudioMedia>())
		{			
		}

		public static MusicLibrarySongsPlaylist Instance => instance;

		public override MediaSource Source => MediaSource.MusicLibrarySongs;

		List<IAudioMedia> items;
		public override List<IAudioMedia> Items
		{
			get
			{
				if (items == null)
				{
					var databaseService = (Services.IDatabaseService)App.ServiceProvider.GetService(typeof(Services.IDatabaseService));
					items = AsyncContext.Run(() => databaseService.GetMediaForPlaylistAsync(this)).ToList();
                }

				return items;
			}
		}

		/// <summary>
		/// All three flags are false, so this playlist cannot be edited, deleted or renamed.
		/// </summary>
		public override bool CanEdit => false;
		public override bool CanDelete => false;
		public override bool CanRename => false;
	}
}
