/*
 * Shows one playlist's songs as a list and lets the user start playback from it or edit the
 * playlist. The list rows read `Playlist.Items` directly, and the `Playlist` setter clears a
 * cached `DynamicPlaylist`, so every edit action re-derives its target after a change. Changes
 * reach the playlist in two ways: edit actions (clear, remove a song, delete) act on that derived
 * `DynamicPlaylist` through `MediaLibrary`, and `OnMediaLibraryChanged` swaps in the updated
 * playlist and rebinds. `ViewDidLoadShared` and `ViewDidUnloadShared` subscribe and unsubscribe
 * that handler as a pair. Playback entry points refuse to start while the engine has an active
 * timeblock.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

using Environment = System.Environment;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Image = WelbeBex.Xplat.UI.Image;

using WelbeBex.Xplat;
using WelbeBex.Xplat.UI;
using WelbeBex.Xplat.UI.WPF;

using tordaVel.API;
using tordaVel.API.Models;
using tordaVel.Player.Models;
using tordaVel.Player.UI.Views;

namespace tordaVel.Player.UI.Controllers
{
    public partial class PlaylistDetailController : ListController<IAudioMedia>, ISortableListController
    {
        WelbeBex.Xplat.UI.WPF.XImageButton menuButton;

        /// <summary>
        /// Backing field for `Playlist`. Always assign through the property so the cached
        /// `dynamicPlaylist` is reset with it.
        /// </summary>
        IPlaylist playlist;
        protected IPlaylist Playlist
        {
            get { return playlist; }
            // Clearing the cache here makes the next `DynamicPlaylist` read look the playlist up
            // again, so it never points at a replaced playlist.
            set { playlist = value; dynamicPlaylist = null; }
        }

        public PlaylistDetailController(IPlaylist playlist)
            : base()
        {
            Title = playlist.Name;
            Playlist = playlist;
            PersistData(playlist);
        }

        /// <summary>
        /// Only read here: when true, tapping a row does not start playback.
        /// </summary>
        bool inEditMode;
        void PersistData(IPlaylist playlist)
        {
            Playlist = playlist;
        }

        /// <summary>
        /// Editable form of the current playlist, or null if it can't be edited. If the playlist is
        /// already a `DynamicPlaylist` it is used as is. A `SerializablePlaylist` is fetched again
        /// from `MediaLibrary` by key. The result is cached until `Playlist` is set again.
        /// </summary>
        protected DynamicPlaylist DynamicPlaylist
        {
            get
            {
                if (dynamicPlaylist == null)
                {
                    // The lookup runs on the thread pool while this thread blocks on the
                    // countdown. The getter therefore returns a finished value synchronously. The
                    // signal sits in `finally` so the wait ends even if the lookup throws.
                    CountdownEvent signal = new CountdownEvent(1);
                    Task.Run(async () =>
                    {
                        try
                        {
                            dynamicPlaylist = playlist as DynamicPlaylist;
                            if (dynamicPlaylist == null && playlist is SerializablePlaylist)
                            {
                                var p = await MediaLibrary.GetPlaylistAsync(playlist.Key);
                                dynamicPlaylist = p as DynamicPlaylist;
                            }
                        }
                        finally
                        {
                            signal.Signal();
                        }
                    });
                    signal.Wait();
                }
                return dynamicPlaylist;
            }
        }
        DynamicPlaylist dynamicPlaylist;

        protected override string NoDataText => Strings.NoSongsLabel;

        #region UI

        public override void ViewDidLoadNative()
        {
            base.ViewDidLoadNative();

            // The overflow menu button is added only if at least one edit action is allowed. If
            // the playlist is the skipped playlist, it also needs items.
            if (Playlist.CanEdit || Playlist.CanDelete || Playlist.CanRename)
            {
                // `hasItems` is read once at load time, so whether the Clear entry appears
                // reflects the item count when the view loaded.
                var hasItems = Playlist.HasItems;
                if (hasItems || !IsSkippedPlaylist)
                {
                    // Right nav bar button
                    menuButton = this.CreateView<XImageButton>(view =>
                    {
                        view.Image = ViewController.Icon.Image("ellipsis-h", 20, BrandColour.MediumGrey);
                        view.HighlightedImage = view.Image.TintedImage(BrandColour.Pink);
                        // A new context menu is built on every click, holding only the actions the
                        // playlist permits.
                        view.MouseUp += (sender, e) =>
                        {
                            ContextMenu menu = CreateMenu();

                            if (Playlist.CanEdit)
                            {

                                if (hasItems)
                                {
                                    var item = new MenuItem
                                    {
                                        Header = Strings.ClearButtonTitle
                                    };
                                    item.Click += (a, b) =>
                                    {
                                        ClearPlaylistItems();
                                    };
                                    menu.Items.Add(item);
                                }
                            }

                            if (Playlist.CanRename)
                            {
                                var item = new MenuItem
                                {
                                    Header = Strings.PlaylistDetailRenamePlaylistButtonTitle
                                };
                                item.Click += (a, b) =>
                                {
                                    RenamePlaylist();
                                };
                                menu.Items.Add(item);
                            }

                            if (Playlist.CanDelete)
                            {
                                var item = new MenuItem
                                {
                                    Header = Strings.PlaylistDetailDeletePlaylistAlertButtonLabel
                                };
                                item.Click += (a, b) =>
                                {
                                    DeletePlaylist();
                                };
                                menu.Items.Add(item);
                            }

                            // Anchors the menu to the clicked button before opening it.
                            menu.PlacementTarget = (FrameworkElement)sender;
                            menu.IsOpen = true;
                        };
                        NavigationController.RightBarItemHolder.Children.Add(view);
                    });
                }
            }
        }
        public override void ViewDidUnloadNative()
        {
            // `menuButton` stays null when `ViewDidLoadNative` skipped the button, so there may be
            // nothing to remove.
            if(menuButton != null)
            {
                NavigationController.RightBarItemHolder.Children.Remove(menuButton);
            }
            base.ViewDidUnloadNative();
        }

        public override bool IsSearchable => true;

        /// <summary>
        /// Compares by key, not by reference, so any instance carrying the skipped playlist's key
        /// counts.
        /// </summary>
        bool IsSkippedPlaylist => Playlist.Key == SkippedPlaylist.Instance.Key;

        IView listHeaderAccessoryView;
        /// <summary>
        /// Built once and cached. The repeat button is hidden when repeat playback is disabled in
        /// the configuration.
        /// </summary>
        protected override IView ListHeaderAccessoryView
        {
            get
            {
                if (listHeaderAccessoryView == null)
                {
                    var repeatButton = this.CreateView<ListHeaderButton>(view =>
                    {
                        view.IsHidden = !Settings.Configuration.PlaybackRepeatEnabled;
                        view.TextLabel.Text = Strings.SongsRepeatButtonLabel;
                        view.IconView.Image = ViewController.Icon.Image("repeat-alt", 20, Colour.White);
                        view.Actioned += OnRepeatActivated;
                    });
                    var shuffleButton = this.CreateView<ListHeaderButton>(view =>
                    {
                        view.TextLabel.Text = Strings.SongsShuffleButtonLabel;
                        view.IconView.Image = ViewController.Icon.Image("random", 20, Colour.White);
                        view.Actioned += OnShuffleActivated;
                    });

                    listHeaderAccessoryView = CreateListHeaderAccessoryView(repeatButton, shuffleButton);
                }
                return listHeaderAccessoryView;
            }
        }

        /// <summary>
        /// Three-column grid: the two outer columns size to their buttons and the middle star
        /// column takes the rest. This pins repeat to the left edge and shuffle to the right.
        /// </summary>
        private IView CreateListHeaderAccessoryView(ListHeaderButton repeatButton, ListHeaderButton shuffleButton)
        {
            return this.CreateView<XContainerView>(view =>
            {
                view.Height = repeatButton.Height;
                view.BackgroundColour = repeatButton.BackgroundColour;
                // Columns
                view.ColumnDefinitions.Add(new System.Windows.Controls.ColumnDefinition
                {
                    Width = new System.Windows.GridLength(0, System.Windows.GridUnitType.Auto),
                });
                view.ColumnDefinitions.Add(new System.Windows.Controls.ColumnDefinition
                {
                    Width = new System.Windows.GridLength(1, System.Windows.GridUnitType.Star),
                });
                view.ColumnDefinitions.Add(new System.Windows.Controls.ColumnDefinition
                {
                    Width = new System.Windows.GridLength(0, System.Windows.GridUnitType.Auto),
                });
                // Middle is empty filler
                var emptyView = new Canvas();
                // Add views
                System.Windows.Controls.Grid.SetColumn(repeatButton, 0);
                System.Windows.Controls.Grid.SetColumn(emptyView, 1);
                System.Windows.Controls.Grid.SetColumn(shuffleButton, 2);
                view.Children.Add(repeatButton);
                view.Children.Add(emptyView);
                view.Children.Add(shuffleButton);
            });
        }

        /// <summary>
        /// Shared styling for both the overflow menu and the per-row menu.
        /// </summary>
        ContextMenu CreateMenu()
        {
            var menu = new ContextMenu()
            {
                HasDropShadow = false,
                Padding = new System.Windows.Thickness(4, 0, 4, 2)
            };
            return menu;
        }

        /// <summary>
        /// For editable playlists, releasing the mouse over a row opens a menu with one entry that
        /// removes that row's item.
        /// </summary>
        void BindNativeListViewRow(IAudioMedia item, ListViewRow row)
        {
            if (Playlist.CanEdit)
            {
                row.MouseUp += (sender, e) =>
                {
                    var menu = CreateMenu();
                    var o = new MenuItem
                    {
                        Header = string.Format(Strings.PlaylistDetailRemoveSongLabel, Playlist.Name),
                        Icon = new System.Windows.Controls.Image()
                        {
                            Source = (BitmapSource)ViewController.Icon.Image("trash-alt", 20, Colour.Red)
                        }
                    };
                    o.Click += (a, b) =>
                    {
                        RemovePlaylistItem(item);
                    };
                    menu.Items.Add(o);
                    menu.PlacementTarget = (FrameworkElement)sender;
                    menu.IsOpen = true;
                };       
            }
        }

        /// <summary>
        /// `resultHandler` is not invoked here. The method only shows an alert.
        /// </summary>
        void PromptForPlaylistName(Action<string> resultHandler)
        {
            new Alert
            {
                Title = "TODO",
                Message = "Coming soon...",
                PrimaryButton = "OK"
            }.Open(this);
        }

        #endregion UI

        /// <summary>
        /// `Playlist.Items` is read on the thread pool and handed to the base list controller.
        /// </summary>
        protected override Task<List<IAudioMedia>> LoadData()
            => System.Threading.Tasks.Task.Run(() => Playlist.Items);

        #region Events

        /// <summary>
        /// Does nothing but show the kiosk-mode error while a timeblock is active. Otherwise it
        /// loads all of the playlist's items into the engine and opens the playback screen.
        /// </summary>
        void OnRepeatActivated()
        {
            if(PlaybackEngine.Instance.ActiveTimeblock != null)
            {
                ShowKioskModeError();
                return;
            }
            var nowPlayingPlaylist = new NowPlayingPlaylist(Playlist.Name, Playlist.Items, true);
            PlaybackEngine.Instance.SetPlaylist(nowPlayingPlaylist);

            NavigationController.PushPlaybackController(true);
        }

        void OnShuffleActivated()
        {
            if (PlaybackEngine.Instance.ActiveTimeblock != null)
            {
                ShowKioskModeError();
                return;
            }
            // Same path as repeat, but the flags passed to `NowPlayingPlaylist` differ.
            var nowPlayingPlaylist = new NowPlayingPlaylist(Playlist.Name, Playlist.Items, false, true);
            PlaybackEngine.Instance.SetPlaylist(nowPlayingPlaylist);

            NavigationController.PushPlaybackController(true);
        }

        void AddPlaylistItems()
        {
            if(DynamicPlaylist != null)
            {
                PresentAddSongsController();
            }
        }

        /// <summary>
        /// Removal runs on the thread pool and is not awaited. The list refreshes only when
        /// `MediaLibrary` raises `LibraryChanged` for this playlist.
        /// </summary>
        void RemovePlaylistItem(IAudioMedia item)
        {
            if (DynamicPlaylist != null)
            {
                Task.Run(async () =>
                {
                    await MediaLibrary.RemoveItemFromPlaylistAsync(DynamicPlaylist, item);
                });
            }
        }

        /// <summary>
        /// Asks for confirmation first. Cancel is the primary button and the clear action is the
        /// single destructive secondary button.
        /// </summary>
        void ClearPlaylistItems()
        {
            if(DynamicPlaylist != null)
            {
                var alert = new Alert();
                alert.Title = Strings.ConfirmationAlertTitle;
                alert.PrimaryButton = new Alert.Button()
                {
                    Type = Alert.ButtonType.Cancel,
                    Label = Strings.CancelButtonLabel
                };
                alert.SecondaryButtons = new Alert.Button[]
                {
                    new Alert.Button()
                    {
                        Type = Alert.ButtonType.Destructive,
                        Label = Strings.PlaylistDetailClearSongsAlertButtonLabel
                    }
                };
                alert.Closed = (button) =>
                {
                    // Acts only when the alert closes with button index 1.
                    if (button == 1)
                    {
                        // Clears the items, then saves on the thread pool. The save is what lets
                        // the library change event refresh this view.
                        Task.Run(async () =>
                        {
                            DynamicPlaylist.ClearItems();
                            await MediaLibrary.SavePlaylistAsync(DynamicPlaylist);
                        });
                    }
                };
                alert.Open(this);
            }
        }

        void RenamePlaylist()
        {
            if(DynamicPlaylist != null)
            {
                // If the handler runs, a blank or whitespace name becomes the untitled name. The
                // save is started without awaiting it, and the title updates at once.
                PromptForPlaylistName(playlistTitle =>
                {
                    this.DismissKeyboard();
                    if (string.IsNullOrWhiteSpace(playlistTitle))
                    {
                        playlistTitle = Strings.UntitledPlaylistName;
                    }
                    DynamicPlaylist.Name = playlistTitle;
                    MediaLibrary.SavePlaylistAsync(DynamicPlaylist);
                    Title = playlistTitle;
                });
            }
        }

        void DeletePlaylist()
        {
            if(DynamicPlaylist != null)
            {
                var alert = new Alert();
                alert.Title = Strings.ConfirmationAlertTitle;
                alert.PrimaryButton = new Alert.Button()
                {
                    Type = Alert.ButtonType.Cancel,
                    Label = Strings.CancelButtonLabel
                };
                alert.SecondaryButtons = new Alert.Button[]
                {
                    new Alert.Button()
                    {
                        Type = Alert.ButtonType.Destructive,
                        Label = Strings.PlaylistDetailDeletePlaylistAlertButtonLabel
                    }
                };
                alert.Closed = (button) =>
                {
                    if (button == 1)
                    {
                        // Unsubscribes before deleting, so change events raised by the deletion no
                        // longer reach this controller while it is popped.
                        MediaLibrary.LibraryChanged -= OnMediaLibraryChanged;
                        MediaLibrary.DeletePlaylistAsync(DynamicPlaylist.Key);
                        NavigationController.PopViewController(true);
                    }
                };
                alert.Open(this);
            }
        }

        #endregion Events

        #region ListController

        /// <summary>
        /// Row count and binding use `Playlist.Items`, not the base `Data`, so they follow the
        /// playlist assigned last.
        /// </summary>
        public override int GetRowCount(int section)
        {
            return Playlist.Items.Count;
        }

        public override void BindRow(RowPath rowPath, IListViewRow row)
        {
            var item = Playlist.Items[rowPath.Row];
            row.TextLabel.Text = item.Title;
            // Cleared first so a reused row doesn't keep an artist when the item isn't an `ISong`.
            row.DetailTextLabel.Text = null;
            if (item is ISong song)
            {
                row.DetailTextLabel.Text = song.Artist;
            }
            ((ListViewRow)row).AccessoryImage = ListViewRow.PlayDisclosureImage;
        }

        public override void OnRowActioned(RowPath rowPath)
        {
            if (inEditMode) { return; }

            if(PlaybackEngine.Instance.ActiveTimeblock != null)
            {
                ShowKioskModeError();
                return;
            }

            // On tablets the row is deselected before moving to playback.
            if (HardwareInfo.IsTablet())
            {
                ListView.DeselectRow(rowPath, true);
            }
            // `Items` is read once and that same result supplies both the queue and the start
            // item, so the row index is used against one list.
            var itemsCopy = Playlist.Items;
            var nowPlayingPlaylist = new NowPlayingPlaylist(Playlist.Name, itemsCopy);
            PlaybackEngine.Instance.SetPlaylist(nowPlayingPlaylist, itemsCopy[rowPath.Row]);

            NavigationController.PushPlaybackController(true);
        }

        #endregion ListController

        void OnMediaLibraryChanged(object sender, MediaLibraryChangedEventArgs e)
        {
            // Handles only the first changed playlist whose key matches. The swap and rebind are
            // marshalled to the main thread.
            foreach (var changedPlaylist in e.ChangedPlaylists)
            {
                if (changedPlaylist.Key == Playlist.Key)
                {
                    Async.DoOnMain(() =>
                    {
                        // Assigning `Playlist` also clears the cached `DynamicPlaylist`, so later
                        // edits target the updated playlist.
                        Playlist = changedPlaylist;
                        PersistData(Playlist);
                        BindData();
                    });
                    break;
                }
            }
        }

        public override void ViewDidLoadShared()
        {
            base.ViewDidLoadShared();
            MediaLibrary.LibraryChanged += OnMediaLibraryChanged;
        }

        public override void ViewDidUnloadShared()
        {
            MediaLibrary.LibraryChanged -= OnMediaLibraryChanged;
            base.ViewDidUnloadShared();
        }
    }
}
