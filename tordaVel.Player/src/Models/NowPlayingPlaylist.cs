/*
 * Snapshot of the play queue, stored as a SerializablePlaylist of a temporary DynamicPlaylist.
 * That temporary playlist is built from the given items with advertisements and blocked songs
 * removed. It also records repeat, shuffle and include-favourites flags, which are set only at
 * construction.
 */
using System.Collections.Generic;
using System.Linq;

namespace tordaVel.Player.Models
{
	public class NowPlayingPlaylist : SerializablePlaylist
	{
		public NowPlayingPlaylist(string name, IEnumerable<IAudioMedia> items)
			: this(name, items, false, false, false)
		{
		}

		public NowPlayingPlaylist(string name, IEnumerable<IAudioMedia> items, bool inRepeatMode, bool inShuffleMode = false, bool includeFavourites = false) 
			: base(new DynamicPlaylist(NowPlayingPlaylistKey, name, RemoveSkipped(items)))
		{
			IsInRepeatMode = inRepeatMode;
			IsInShuffleMode = inShuffleMode;
			IncludeFavourites = includeFavourites;
		}

		#region Props
		public bool IsInRepeatMode { get; private set; }
		public bool IsInShuffleMode { get; private set; }
		public bool IncludeFavourites { get; private set; }
		#endregion

		/// <summary>
		/// Null input gives an empty list. Reading SkippedPlaylist.Instance.Items can trigger its
		/// database load. Blocked songs are matched by ID through IAudioMediaComparer. Example: [A,
		/// ad, B] with B's ID on the blocked list gives [A].
		/// </summary>
		private static List<IAudioMedia> RemoveSkipped(IEnumerable<IAudioMedia> items)
		{
			if (items == null) return new List<IAudioMedia>();

			var skipped = SkippedPlaylist.Instance.Items;

			var playlist = items.ToList();
			playlist.RemoveAll(item =>
			{
				if(item.IsAdvertisement)
                {
					return true;
                }

				if(skipped.Contains(item, new IAudioMediaComparer()))
                {
					return true;
                }

				return false;
			});

			return playlist;
		}

		public const string NowPlayingPlaylistKey = "NowPlayingPlaylistKey";
	}
}
