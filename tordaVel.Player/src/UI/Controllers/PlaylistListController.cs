/*
 * Lists browsable playlists, rebinds when the media library reports changed playlists, and opens
 * or plays the one chosen. The library event is subscribed on load and removed on unload. A header
 * button leads to the playlist name prompt. Selecting a row does nothing in edit mode and is
 * blocked while a timeblock is active. Otherwise, play-all and aggregate subscription playlists
 * start playback and show the playback screen, and any other playlist opens its detail controller.
 */
using tordaVel.API.Models;
using tordaVel.Player.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using WelbeBex.Xplat;
using WelbeBex.Xplat.UI;
using tordaVel.Player.UI.Views;

namespace tordaVel.Player.UI.Controllers;

public partial class PlaylistListController : ListController<IPlaylist>, ISortableListController
{
	bool inEditMode;
	ListHeaderButton addPlaylistButton;

	void BindNativeListViewRow(IPlaylist playlist, Views.ListViewRow row)
	{

	}

	void PromptForPlaylistName(Action<string> resultHandler)
	{
		new WelbeBex.Xplat.UI.Alert { Title = "TODO", Message = "Coming soon...", PrimaryButton = "OK" }.Open(this);
	}

	public PlaylistListController()
	{
		Title = Strings.AllPlaylistsControllerTitle;
	}

	public override void ViewDidLoadShared()
	{
		base.ViewDidLoadShared();

		// Paired with the removal in ViewDidUnloadShared so the library does not keep calling into
		// an unloaded view.
		MediaLibrary.LibraryChanged += OnMediaLibraryChanged;
	}

	public override void ViewDidUnloadShared()
	{
		MediaLibrary.LibraryChanged -= OnMediaLibraryChanged;

		base.ViewDidUnloadShared();
	}

	public override bool IsSearchable
	{
		get { return true; }
	}

	protected override string NoDataText
	{
		get { return Strings.NoPlaylistsLabel; }
	}

	protected override WelbeBex.Xplat.UI.IView ListHeaderAccessoryView
	{
		get
		{
			// Created once and cached, so repeated reads return the same button and attach only
			// one handler.
			if (addPlaylistButton == null)
			{
				addPlaylistButton = CreateView<ListHeaderButton>(view =>
				{
					view.TextLabel.Text = Strings.AddPlaylistButtonTitle;
					view.IconView.Image = ViewController.Icon.Image("plus", 20, WelbeBex.Xplat.UI.Colour.White);
					view.Actioned += () =>
					{
						PresentAddPlaylist();
					};
				});
			}

			return addPlaylistButton;
		}
	}

	void OnMediaLibraryChanged(object sender, MediaLibraryChangedEventArgs e)
	{
		// Changes that touch no playlists are ignored. Rebinding is sent to the main thread.
		if (e.ChangedPlaylists.Count() > 0)
		{
			Async.DoOnMain(() =>
			{
				BindData();
			});
		}
	}

	protected override async Task<List<IPlaylist>> LoadData()
	{
		return (await MediaLibrary.GetBrowseablePlaylistsAsync()).ToList();
	}

	void PresentAddPlaylist()
	{
		PromptForPlaylistName(playlistName =>
		{
			DismissKeyboard();

			// A blank or whitespace name becomes the untitled name. The new playlist gets a fresh
			// GUID key and an empty song list, is saved on a background task, and then the
			// add-songs controller is shown on the main thread.
			Task.Run(async () =>
			{
				if (string.IsNullOrWhiteSpace(playlistName))
					playlistName = Strings.UntitledPlaylistName;

				var playlist = new CustomPlaylist(Guid.NewGuid().ToString(), playlistName, new List<ISong>());
				await MediaLibrary.SavePlaylistAsync(playlist);

				Async.DoOnMain(() =>
				{
					PresentAddSongsController(playlist);
				});
			});
		});
	}

	public override int GetRowCount(int section)
	{
		return Data.Count;
	}

	public override void BindRow(RowPath rowPath, IListViewRow row)
	{
		var playlist = Data[rowPath.Row];

		row.TextLabel.Text = playlist.Name;

		// These are the same playlist kinds that OnRowActioned plays directly, so they get the
		// play accessory instead of the usual disclosure image.
		if(playlist is PlayAllPlaylist || (playlist is SubscriptionPlaylist && ((SubscriptionPlaylist)playlist).IsAggregate))
		{
			(row as Views.ListViewRow).AccessoryImage = Views.ListViewRow.PlayDisclosureImage;
		}
		else
		{
			(row as Views.ListViewRow).AccessoryImage = Views.ListViewRow.DefaultDisclosureImage;
		}
	}

	public override void OnRowActioned(RowPath rowPath)
	{
		if (!inEditMode)
		{
			// While a timeblock is active, no playlist can be opened or played; the kiosk mode
			// error is shown instead.
			if (PlaybackEngine.Instance.ActiveTimeblock != null)
			{
				ShowKioskModeError();
				return;
			}

			var playlist = Data[rowPath.Row];
			if (playlist is PlayAllPlaylist || (playlist is SubscriptionPlaylist && ((SubscriptionPlaylist)playlist).IsAggregate))
			{
				// The play queue is replaced unless the engine is already playing the playlist
				// with the play-all key. In that case playback carries on and only the playback
				// screen is pushed.
				if(PlaybackEngine.Instance.CurrentPlaylist?.Key != PlayAllPlaylist.PlayAllPlaylistKey || !PlaybackEngine.Instance.IsPlaying)
				{
					var nowPlaying = new NowPlayingPlaylist(playlist.Name, playlist.Items, Settings.RepeatEnabled, true, playlist is PlayAllPlaylist);
					PlaybackEngine.Instance.SetPlaylist(nowPlaying, null, true, false);
				}

				if(HardwareInfo.IsTablet())
				{
					ListView.DeselectRow(rowPath, true);
				}

				NavigationController.PushPlaybackController(true);
			}
			else
			{
				NavigationController.PushViewController(new PlaylistDetailController(playlist), true);
			}
		}
	}
}
