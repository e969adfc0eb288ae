/*
 * One shared "Blocked Songs" playlist, created by the static constructor and reached through
 * Instance. Its items load from the database on first use and stay cached. Adding keeps only songs
 * that are not already in the list by reference or by ID. It saves through the media library only
 * when something new was added. Removing saves only when something was removed. NowPlayingPlaylist
 * reads this list to drop blocked songs from a queue.
 */
using System.Collections.Generic;
using System.Linq;
using Nito.AsyncEx;

namespace tordaVel.Player.Models
{
	public class SkippedPlaylist : DynamicPlaylist
	{
		public const string SkippedPlaylistKey = "SkippedPlaylist";

		private static readonly SkippedPlaylist instance;

		static SkippedPlaylist()
		{
			instance = new SkippedPlaylist();
		}

		SkippedPlaylist() : base(SkippedPlaylistKey, "Blocked Songs", new List<IAudioMedia>())
		{			
		}

		public static SkippedPlaylist Instance => instance;

		List<IAudioMedia> items;

		void EnsureItems()
		{
			if (items == null)
			{
				var databaseService = (Services.IDatabaseService)App.ServiceProvider.GetService(typeof(Services.IDatabaseService));
				items = AsyncContext.Run(() => databaseService.GetMediaForPlaylistAsync(this)).ToList();
            }
        }

		public override void AddItems(IEnumerable<IAudioMedia> items)
		{
			// Checks each item against the stored list through ContainsItem, which reads Items and
			// so loads the list first. Example: adding only an advertisement and a song already
			// present leaves toAdd empty, so nothing is added and nothing is saved.
			var toAdd = new List<IAudioMedia>();
			foreach(var item in items)
            {
				if(item is ISong && !this.ContainsItem(item))
                {
					toAdd.Add(item);
                }
            }

			if(toAdd.Count > 0)
			{
				EnsureItems();
				base.AddItems(toAdd);
				var mediaLibrary = (Services.IMediaLibraryService)App.ServiceProvider.GetService(typeof(Services.IMediaLibraryService));
				// The save task is not awaited, so AddItems returns without waiting for it.
				mediaLibrary.SavePlaylistAsync(this);
			}
		}

		public override bool RemoveItems(IEnumerable<IAudioMedia> items)
		{
			EnsureItems();

			var hasRemovedItems = base.RemoveItems(items);
			if(hasRemovedItems)
            {
				var mediaLibrary = (Services.IMediaLibraryService)App.ServiceProvider.GetService(typeof(Services.IMediaLibraryService));
				mediaLibrary.SavePlaylistAsync(this);
            }
			return hasRemovedItems;
		}		

		public override MediaSource Source => MediaSource.Skipped;
		public override List<IAudioMedia> Items
		{
			get
			{
				EnsureItems();
				
				return items;
			}
		}

		public override bool CanEdit => true;
		public override bool CanDelete => false;
		public override bool CanRename => false;
	}
}
