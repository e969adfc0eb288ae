/*
 * Shows every downloaded song in alphabetic sections so songs can be added to the playlist being
 * edited. LoadData keeps only ISong media and assigns Songs, which sorts the list and clears the
 * cached groups. SongGroups rebuilds lazily and supplies the section count, section titles, row
 * counts and row binding, all by section index. Header buttons either add all songs or push
 * pickers by playlist, genre or BPM range, and tapping a row adds one song. Added songs are dimmed
 * at once and again whenever their rows are rebound. Button handlers attached in the header getter
 * are detached on unload.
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
	public partial class PlaylistEditAddSongsController : PlaylistEditAddController<ISong>
	{
		static readonly Image AddImage = ViewController.Icon.Image("plus", 20, WelbeBex.Xplat.UI.Colour.White);
		static readonly Image DisclosureImage = ViewController.Icon.Image("chevron-right", 20, WelbeBex.Xplat.UI.Colour.White);

		List<ISong> songs;
		/// <summary>
		/// Cached map from section key to songs; null means it must be rebuilt from Songs on the
		/// next read.
		/// </summary>
		OrderedDictionary<string, List<ISong>> songGroups;
		IView listHeaderAccessoryView;
		private ListHeaderButton addAllSongsButton;
		private ListHeaderButton addPlaylistsButton;
		private ListHeaderButton addGenresButton;
		private ListHeaderButton addBPMRangesButton;

		public PlaylistEditAddSongsController()
		{
			Title = Strings.PlaylistEditAddSongsControllerTitle;
		}

		protected List<ISong> Songs
		{
			get { return songs; }
			// Sort reorders the assigned list itself. Nulling songGroups makes the next SongGroups
			// read regroup the new songs.
			set
			{
				songs = value;
				songs.Sort((x, y) => x.Title.NaturalCompareTo(y.Title));
				songGroups = null;
			}
		}
		protected virtual OrderedDictionary<string, List<ISong>> SongGroups
		{
			get
			{
				if (songGroups == null)
				{
					songGroups = new OrderedDictionary<string, List<ISong>>();

					foreach (var song in Songs)
					{
						// Songs whose titles share the same first comparable character share a
						// group. Groups are created in the order first seen while walking the
						// title-sorted list.
						var key = song.Title.ComparableString().ComparableChar().ToString();
						List<ISong> groupSongs;
						if (!songGroups.TryGetValue(key, out groupSongs))
						{
							groupSongs = new List<ISong>();
							songGroups[key] = groupSongs;
						}
						groupSongs.Add(song);
					}

					if (songGroups.Count > 0)
					{
						var numericKey = "#";
						// A "#" group is moved to the end only when it comes first. For example,
						// keys #, A, B become A, B, #.
						if (songGroups.First().Key == numericKey)
						{
							var numericGroup = songGroups[numericKey];
							songGroups.Remove(numericKey);
							songGroups.Add(numericKey, numericGroup);
						}

						// Each group is sorted again by comparable string, which can differ from
						// the natural title order the setter used.
						foreach (var songGroup in songGroups)
							songGroup.Value.Sort((x, y) => x.Title.ComparableString().CompareTo(y.Title.ComparableString()));
					}
				}

				return songGroups;
			}
		}

		protected override IView ListHeaderAccessoryView
		{
			get
			{
				// Built once. The button fields are kept so that ViewDidUnloadShared can remove
				// the handlers attached here.
				if (listHeaderAccessoryView == null)
				{
					addAllSongsButton = CreateView<ListHeaderButton>(view =>
						{
							view.TextLabel.Text = Strings.PlaylistEditAddAllSongsButtonLabel;
							view.IconView.Image = AddImage;
							view.Actioned += OnAddAllSongsActivated;
						});

					addPlaylistsButton = CreateView<ListHeaderButton>(view =>
						{
							view.TextLabel.Text = Strings.PlaylistEditAddPlaylistsButtonLabel;
							view.IconView.Image = DisclosureImage;
							view.Actioned += OnAddPlaylistsActivated;
						});

					addGenresButton = CreateView<ListHeaderButton>(view =>
						{
							view.TextLabel.Text = Strings.PlaylistEditAddGenresButtonLabel;
							view.IconView.Image = DisclosureImage;
							view.Actioned += OnAddGenresActivated;
						});

					addBPMRangesButton = CreateView<ListHeaderButton>(view =>
						{
							view.TextLabel.Text = Strings.PlaylistEditAddBPMRangesButtonLabel;
							view.IconView.Image = DisclosureImage;
							view.Actioned += OnAddBPMRangesActivated;
						});

					listHeaderAccessoryView = CreateListHeaderAccessoryView(addAllSongsButton, addPlaylistsButton, addGenresButton, addBPMRangesButton);
				}

				return listHeaderAccessoryView;
			}
		}

		/// <summary>
		/// Buttons are null if the header was never requested, so each one is checked before its
		/// handler is removed.
		/// </summary>
		public override void ViewDidUnloadShared()
		{
			if (addAllSongsButton != null)
			{
				addAllSongsButton.Actioned -= OnAddAllSongsActivated;
			}

			if (addPlaylistsButton != null)
			{
				addPlaylistsButton.Actioned -= OnAddPlaylistsActivated;
			}

			if (addGenresButton != null)
			{
				addGenresButton.Actioned -= OnAddGenresActivated;
			}

			if (addBPMRangesButton != null)
			{
				addBPMRangesButton.Actioned -= OnAddBPMRangesActivated;
			}

			base.ViewDidUnloadShared();
		}

		protected override async Task<List<ISong>> LoadData()
		{
			var media = await Database.GetAllDownloadedMediaAsync();
			var songs = new List<ISong>(media.Count());
            foreach (var item in media)
            {
                if(item is ISong)
                    songs.Add((ISong)item);
            }

			// Assigning through the property sorts the list and invalidates the group cache before
			// it is returned.
			Songs = songs;

			return Songs;
		}

		protected override string GetTitleForSection(int section)
		{
			return SongGroups.ElementAt(section).Key;
		}

		/// <summary>
		/// Adds the songs to the playlist, then dims visible rows to alpha 0.25. With no row, as in
		/// add-all, every visible row is dimmed; otherwise only the matching row is. Rows that are
		/// off screen are dimmed later when BindRow finds the song in the playlist.
		/// </summary>
		void AddSongs(IEnumerable<ISong> songs, ListViewRow row = null)
		{
			Playlist.AddItems(songs);

			foreach (var visibleRow in ListView.VisibleRows)
			{
				if (row == null || visibleRow == row)
				{
					visibleRow.TextLabel.TextColour = visibleRow.TextLabel.TextColour.WithAlpha(0.25);
					visibleRow.DetailTextLabel.TextColour = visibleRow.DetailTextLabel.TextColour.WithAlpha(0.25);
				}
			}
		}

		void OnAddAllSongsActivated()
		{
			AddSongs(Songs);
		}

		void OnAddPlaylistsActivated()
		{
			NavigationController.PushViewController(new PlaylistEditAddPlaylistsController(), true);
		}

		void OnAddGenresActivated()
		{
			NavigationController.PushViewController(new PlaylistEditAddGenresController(), true);
		}

		void OnAddBPMRangesActivated()
		{
			NavigationController.PushViewController(new PlaylistEditAddBPMRangesController(), true);
		}

		public override int GetSectionCount()
		{
			return SongGroups.Count();
		}

		public override int GetSectionHeaderHeight(int section)
		{
			return 30;
		}

		public override int GetRowCount(int section)
		{
			// ElementAt walks the groups in order, so section indexes match the order
			// GetTitleForSection and GetSectionCount see.
			return SongGroups.ElementAt(section).Value.Count;
		}

		public override IListViewRow CreateRow(Type rowType)
		{
			// Every row gets the plus icon as its accessory, whatever rowType is passed.
			var row = CreateView<ListViewRow>();
			row.AccessoryView = CreateView<IImageView>(view =>
				{
					view.Image = AddImage;
				});

			return row;
		}

		public override void BindRow(RowPath rowPath, IListViewRow row)
		{
			var song = SongGroups.ElementAt(rowPath.Section).Value[rowPath.Row];

			// Detail text is "Album - Artist", or just the artist when Album is null. For example,
			// album X and artist Y give "X - Y".
			row.DetailTextLabel.Text = (song.Album != null ? song.Album + " - " : "") + song.Artist;
			row.TextLabel.Text = song.Title;

			// Both branches set the alpha so a row once dimmed for an added song does not stay dim
			// when bound to a song that is not in the playlist.
			if (Playlist.ContainsItem(song))
			{
				row.TextLabel.TextColour = row.TextLabel.TextColour.WithAlpha(0.25);
				row.DetailTextLabel.TextColour = row.DetailTextLabel.TextColour.WithAlpha(0.25);
			}
			else
			{
				row.TextLabel.TextColour = row.TextLabel.TextColour.WithAlpha(1.0);
				row.DetailTextLabel.TextColour = row.DetailTextLabel.TextColour.WithAlpha(1.0);
			}
		}

		public override void OnRowActioned(RowPath rowPath)
		{
			var song = SongGroups.ElementAt(rowPath.Section).Value[rowPath.Row];
			// The row is passed so that AddSongs dims just this row rather than every visible row.
			var row = ListView.GetRowAtPath(rowPath) as ListViewRow;

			AddSongs(new [] { song }, row);
		}
	}
}
