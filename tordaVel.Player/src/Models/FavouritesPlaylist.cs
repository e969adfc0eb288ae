/*
 * One shared favourites playlist, created by the static constructor and reached through Instance.
 * Its items come from the database on first use and are cached in a field. Adding keeps only songs
 * and always saves through the media library service. Removing saves only when something was
 * actually removed. The saves are started without being awaited.
 */
using System.Collections.Generic;
using System.Linq;
using Nito.AsyncEx;

namespace tordaVel.Player.Models
{
	public class FavouritesPlaylist : DynamicPlaylist
	{
		public const string FavouritesPlaylistKey = "FavouritesPlaylist";

		private static readonly FavouritesPlaylist instance;

		static FavouritesPlaylist()
		{
			instance = new FavouritesPlaylist();
		}

		FavouritesPlaylist() : base(FavouritesPlaylistKey, "Favourites", new List<IAudioMedia>())
		{			
		}

		public static FavouritesPlaylist Instance => instance;

		List<IAudioMedia> items;

		/// <summary>
		/// Loads synchronously: AsyncContext.Run blocks until the query completes. After the first
		/// successful load the field is non-null, so later calls do nothing.
		/// </summary>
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
			EnsureItems();

			// Only ISong items get in, so adding an advertisement changes nothing in the list,
			// though a save still follows.
			IEnumerable<IAudioMedia> songs = items.Filter(item => item is ISong);

			base.AddItems(songs);
			var mediaLibrary = (Services.IMediaLibraryService)App.ServiceProvider.GetService(typeof(Services.IMediaLibraryService));
			// The returned task is not awaited, so AddItems returns without waiting for the save.
			mediaLibrary.SavePlaylistAsync(this);
		}

		public override bool RemoveItems(IEnumerable<IAudioMedia> items)
		{
			EnsureItems();

			// Saves only when the base call reports that at least one item was removed.
			var hasRemovedItems = base.RemoveItems(items);
			if(hasRemovedItems)
            {
				var mediaLibrary = (Services.IMediaLibraryService)App.ServiceProvider.GetService(typeof(Services.IMediaLibraryService));
				mediaLibrary.SavePlaylistAsync(this);
            }
			return hasRemovedItems;
		}		

		public override MediaSource Source => MediaSource.Favourites;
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
