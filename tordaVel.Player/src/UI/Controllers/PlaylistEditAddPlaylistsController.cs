/*
 * Lists the library playlists that can be used as a source of songs for the playlist being edited,
 * then opens a song picker for the one chosen. LoadData fetches every playlist and strips the
 * unsuitable ones in place. GetRowCount and BindRow read the resulting Data list by row index in a
 * single section. Selecting a row passes that playlist's songs to a filtered song controller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using tordaVel.Player.Models;
using tordaVel.Player.UI.Views;
using WelbeBex.Xplat.UI;

namespace tordaVel.Player.UI.Controllers
{
	public class PlaylistEditAddPlaylistsController : PlaylistEditAddController<IPlaylist>
	{
		public PlaylistEditAddPlaylistsController()
		{
			Title = Strings.PlaylistEditAddPlaylistsControllerTitle;
		}

		protected override string NoDataText
		{
			get { return Strings.NoPlaylistsLabel; }
		}

		/// <summary>
		/// A playlist is dropped if it has the same Key as the playlist being edited, is one of the
		/// listed built-in playlist kinds, is an aggregate subscription, or is a non-custom
		/// playlist with no items. Custom playlists stay even when empty.
		/// </summary>
		protected override async Task<List<IPlaylist>> LoadData()
		{
			var playlists = (await MediaLibrary.GetAllPlaylistsAsync()).ToList();

			for (var i = 0; i < playlists.Count; i++)
			{
				var playlist = playlists[i];

				var filterPlaylist = false;

				if (!filterPlaylist)
                    filterPlaylist = playlist.Key == Playlist.Key;

				if (!filterPlaylist)
                    filterPlaylist = playlist is PlayAllPlaylist || playlist is MusicLibrarySongsPlaylist || playlist is FavouritesPlaylist || playlist is SkippedPlaylist || playlist is AdvertisementsPlaylist || playlist is RecurrentPlaylist;
                    
				if (!filterPlaylist)
                    filterPlaylist = playlist is SubscriptionPlaylist && ((SubscriptionPlaylist)playlist).IsAggregate;
                    
				if (!filterPlaylist)
                    filterPlaylist = !(playlist is CustomPlaylist) && !playlist.HasItems;
                    
				if (filterPlaylist)
				{
					// RemoveAt shifts later items down, so i is decremented to check the same
					// index again; removing index 2 of 5 moves the old index 3 into slot 2.
					playlists.RemoveAt(i);
					i--;
				}
			}

			return playlists;
		}

		public override int GetRowCount(int section)
		{
			return Data.Count;
		}

		public override void BindRow(RowPath rowPath, IListViewRow row)
		{
			var playlist = Data[rowPath.Row];

			row.TextLabel.Text = playlist.Name;
		}

		public override void OnRowActioned(RowPath rowPath)
		{
			var playlist = Data[rowPath.Row];
			
            // Only ISong items pass to the next controller, in their playlist order.
            var songPlaylists = playlist.Items.Filter(item => item is ISong).Map(item => (ISong) item).ToList();
            
            var controller = new PlaylistEditAddFilteredSongsController(songPlaylists);
			NavigationController.PushViewController(controller, true);
		}
	}
}
