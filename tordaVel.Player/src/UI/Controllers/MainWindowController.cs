/*
 * Builds the main window: a fixed three-column layout with the menu, a navigation stack of lists
 * and a playback pane, plus a bottom flyout that can show a second, modal playback pane. Shared
 * load subscribes to download-service and playback-engine events, and shared unload removes the
 * same handlers. Engine events are marshalled to the main thread with Async.DoOnMain before any UI
 * is touched. The menu's rows call SwitchToMenuItem, which builds a fresh controller for the
 * chosen item and makes it the only entry in the list column. Closing the window ends the whole
 * process, after asking first if audio is still playing.
 */
using tordaVel.Player.Models;
using tordaVel.Player.Services;
using tordaVel.Player.UI.Views;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using WelbeBex.Xplat;
using WelbeBex.Xplat.UI;
using WelbeBex.Xplat.UI.WPF;
using Image = WelbeBex.Xplat.UI.Image;
using WPFImage = System.Windows.Controls.Image;
using WPFStackPanel = System.Windows.Controls.StackPanel;
using MahApps.Metro.Controls;

namespace tordaVel.Player.UI.Controllers
{
    public class MainWindowController : WindowController
    {
        /// <summary>
        /// Maps each menu item to the controller built for it. GetController only reads or writes
        /// this when it is called with canCache set to true.
        /// </summary>
        private readonly Dictionary<MenuItem, ViewController> controllerCache = new Dictionary<MenuItem, ViewController>();

        Flyout modalPlaybackFlyout;
        PlaybackController modalPlaybackController;
        NavigationController listController;
        IImageButton nowPlayingButton;

		protected override void OnInitialized(EventArgs e)
		{
			base.OnInitialized(e);

			WindowTitleBrush = BrandColour.DarkGrey;
			TitleBarHeight = 60;
		}

		public override void ViewDidLoadNative()
		{
			base.ViewDidLoadNative();

			// The logo is placed in a named element of the window template, so it is found by name
			// among the window's descendants rather than added to the layout built below.
			this.FindDescendant<WPFImage>("WindowTitleLogo").Source = Image.FromBundle("logo");

			var grid = new LayoutGrid();

			View.AsNative<XContainerView>().Children.Add(grid);

			// Column widths: 250 for the menu and 375 for the list, with the playback pane taking
			// the rest. In a 1000-wide window that leaves 375 for playback.
			var contentGrid = new LayoutGrid();
            contentGrid.SnapsToDevicePixels = true;
            contentGrid.ColumnDefinitions.Add(new System.Windows.Controls.ColumnDefinition { Width = new GridLength(250), Focusable = false });
            contentGrid.ColumnDefinitions.Add(new System.Windows.Controls.ColumnDefinition { Width = new GridLength(375) });
            contentGrid.ColumnDefinitions.Add(new System.Windows.Controls.ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

			grid.Children.Add(contentGrid);

			var menu = new MenuController();
			System.Windows.Controls.Grid.SetColumn(menu, 0);
			contentGrid.Children.Add(menu);

			// The 1-unit right border draws a keyline between the list column and the playback
			// pane.
			var listContainer = new System.Windows.Controls.Border
            {
                BorderBrush = BrandColour.MediumKeyline,
                BorderThickness = new Thickness(0, 0, 1, 0)
            };
			System.Windows.Controls.Grid.SetColumn(listContainer, 1);
			contentGrid.Children.Add(listContainer);

			// The list column starts on the playlist list. SwitchToController later replaces this
			// navigation stack's contents.
			listController = new NavigationController(new PlaylistListController());
			listContainer.Child = listController;

            var playbackController = new PlaybackController();
			System.Windows.Controls.Grid.SetColumn(playbackController, 2);
			contentGrid.Children.Add(playbackController);
		}

		protected override void OnPreviewKeyDown(System.Windows.Input.KeyEventArgs e)
		{
			// Tab is marked handled in the preview (tunnelling) phase, so no child control
			// receives it and focus never moves by Tab.
			if (e.Key == Key.Tab)
			{
				e.Handled = true;
				return;
			}

			base.OnPreviewKeyDown(e);
		}

		protected override void OnClosing(CancelEventArgs e)
		{
			// During logout, the handler returns before any prompt or process kill, so the close
			// is neither prompted for nor cancelled here.
			if (Application.IsLoggingOut)
			{
				return;
			}

			Log.Info("Main window close requested.");

			if (PlaybackEngine.Instance.IsPlaying)
			{
				Log.Info("Audio is still playing, so asking the user if they really want to close the app.");

				var alert = new Alert
				{
					Title = Strings.ExitAlertTitle,
					Message = Strings.ExitAlertMessage,
					PrimaryButton = Strings.ExitAlertCancelButtonLabel,
					SecondaryButtons = new Alert.Button[] { Strings.ExitAlertExitButtonLabel },
					Closed = (button) =>
					{
						// The alert reports which button was pressed. A value of 1 is taken as the
						// exit choice. Any other value sets Cancel and keeps the app running.
						if (button == 1)
						{
							Log.Info("User chose to exit app while playback is active, app exiting.");
							base.OnClosing(e);
							// Killing the process ends the app at once, after the base close
							// handling, without waiting for any other shutdown.
							Process.GetCurrentProcess().Kill();
						}
						else
						{
							Log.Info("User chose to leave app running.");
							e.Cancel = true;
						}
					}
				};

				alert.Open(this);
			}
			else
			{
				Log.Info("Main window closing, app exiting.");
				base.OnClosing(e);
				Process.GetCurrentProcess().Kill();
			}
		}

		void SwitchToController(ViewController controller)
        {
            // Assigning a one-item list replaces the whole navigation stack, so any views pushed
            // on the old stack are dropped.
            listController.ViewControllers = new List<ViewController> { controller };
        }

		void CloseMenu()
		{
		}

        public void PresentModalPlaybackController()
        {
			modalPlaybackFlyout = new Flyout
            {
                Position = Position.Bottom,
                Height = View.AsNative().ActualHeight
            };

			// The true argument builds the modal variant of the playback pane, unlike the one in
			// the third layout column.
			modalPlaybackController = new PlaybackController(true);

			(System.Windows.Window.GetWindow(View.AsNative()) as MetroWindow).Flyouts.Items.Add(modalPlaybackFlyout);

            modalPlaybackFlyout.SetBinding(FrameworkElement.HeightProperty, new Binding("ActualHeight")
            {
                Mode = BindingMode.OneWay,
                Source = View.AsNative(),
                NotifyOnSourceUpdated = true
            });

            modalPlaybackFlyout.Content = modalPlaybackController;
            modalPlaybackFlyout.TitleVisibility = Visibility.Hidden;
			modalPlaybackFlyout.CloseButtonVisibility = Visibility.Hidden;
            modalPlaybackFlyout.IsOpen = true;

			// Publishing the controller here is what the tablet timeblock handlers test, so a
			// second present call is skipped while this one is showing.
			Application.ModalPlaybackController = modalPlaybackController;
        }

        public void DismissModalPlaybackController()
        {
            // Steps run in order: the will-disappear calls, then closing the flyout and removing
            // it from the window, then the did-disappear calls, then unload. Clearing
            // ModalPlaybackController last lets the next timeblock start present the flyout again.
            modalPlaybackController.ViewWillDisappearShared(false);
            modalPlaybackController.ViewWillDisappearNative(false);
            modalPlaybackFlyout.IsOpen = false;
            (System.Windows.Window.GetWindow(View.AsNative()) as MetroWindow).Flyouts.Items.Remove(modalPlaybackFlyout);
            modalPlaybackController.ViewDidDisappearShared(false);
            modalPlaybackController.ViewDidDisappearNative(false);
            modalPlaybackController.ViewDidUnloadShared();
            modalPlaybackController.ViewDidUnloadNative();

			Application.ModalPlaybackController = null;
        }

        void HandleScheduledTimeblockStartedNative()
        {
        }

        void HandleScheduledTimeblockEndedNative()
        {
        }

        void HandleScheduledTimeblockStartedTabletNative()
        {
            // The check and the present both run on the main thread, so they cannot interleave
            // with a dismiss queued the same way.
            Async.DoOnMain(() =>
            {
                if (Application.ModalPlaybackController == null)
                {
                    Application.MainWindowController.PresentModalPlaybackController();
                }
            });
        }

        void HandleScheduledTimeblockEndedTabletNative()
        {
            Async.DoOnMain(() =>
            {
                if (Application.ModalPlaybackController != null)
                {
                    Application.MainWindowController.DismissModalPlaybackController();
                }
            });
        }

		public override void ViewDidLoadShared()
        {
            base.ViewDidLoadShared();

            // Reaching this shared load marks the first launch as done.
            Settings.FirstLaunchCompleted = true;
            DownloadService.DownloadServiceError += OnDownloadServiceError;
            PlaybackEngine.Instance.PlaybackStarted += OnPlaybackStarted;
            PlaybackEngine.Instance.PlaybackError += OnPlaybackError;
            PlaybackEngine.Instance.StateChanged += OnStateChanged;
            PlaybackEngine.Instance.ScheduledTimeblockStarted += OnScheduledTimeblockStarted;
            PlaybackEngine.Instance.ScheduledTimeblockEnded += OnScheduledTimeblockEnded;

            // The now-playing button starts hidden unless audio is already playing.
            // OnPlaybackStarted reveals it later.
            nowPlayingButton = this.CreateView<IImageButton>(button =>
            {
                button.IsHidden = !PlaybackEngine.Instance.IsPlaying;
                button.Image = Image.FromBundle("now_playing").TintedImage(BrandColour.MediumGrey);
                button.Actioned += OnNowPlayingActioned;
            });

        }

        public override void PostViewDidLoadShared()
        {
            base.PostViewDidLoadShared();

            // The playlist sync runs on a thread-pool thread and is not awaited, so loading the
            // view does not wait for it.
            Task.Run(() => MediaLibrary.SyncPlaylistsAsync());
        }

        public override void ViewDidUnloadShared()
        {
            base.ViewDidUnloadShared();

            // Removes each handler added in ViewDidLoadShared, so the engine and download service
            // stop calling into this controller after unload.
            DownloadService.DownloadServiceError -= OnDownloadServiceError;
            PlaybackEngine.Instance.PlaybackStarted -= OnPlaybackStarted;
            PlaybackEngine.Instance.PlaybackError -= OnPlaybackError;
            PlaybackEngine.Instance.StateChanged -= OnStateChanged;
            PlaybackEngine.Instance.ScheduledTimeblockStarted -= OnScheduledTimeblockStarted;
            PlaybackEngine.Instance.ScheduledTimeblockEnded -= OnScheduledTimeblockEnded;

            if (nowPlayingButton != null)
            {
                nowPlayingButton.Actioned -= OnNowPlayingActioned;
            }
        }

        public void SetPlayingButtonHidden(bool hidden)
        {
            nowPlayingButton.IsHidden = hidden;
        }

        void OnPlaybackStarted(object sender, PlaybackEngine.PlaybackStateChangedEventArgs e)
        {
            // The handler detaches itself, so only the first playback start after load reveals the
            // button. Later starts leave the button as it is.
            PlaybackEngine.Instance.PlaybackStarted -= OnPlaybackStarted;

            Async.DoOnMain(() =>
            {
                SetPlayingButtonHidden(false);
            });
        }

        void OnScheduledTimeblockStarted(object sender, EventArgs e)
        {
            // Disable shuffle mode, for all timeblocks.
            PlaybackEngine.Instance.IsShuffleEnabled = false;

			// Tablets present or dismiss the modal playback flyout when a timeblock starts or
			// ends. Other devices go to the non-tablet handler instead.
			if (HardwareInfo.IsTablet())
			{
				HandleScheduledTimeblockStartedTabletNative();
			}
			else
			{
				HandleScheduledTimeblockStartedNative();
			}
        }

        void OnScheduledTimeblockEnded(object sender, EventArgs e)
        {
			if (HardwareInfo.IsTablet())
			{
				HandleScheduledTimeblockEndedTabletNative();
			}
			else
			{
				HandleScheduledTimeblockEndedNative();
			}
        }

		public ViewController GetController(MenuItem forMenuItem, bool canCache)
        {
            ViewController controller = null;

            // With canCache true, a second request for the same item returns the instance stored
            // by the first. For example, two calls for Songs give the same SongListController.
            if (true == canCache && true == controllerCache.TryGetValue(forMenuItem, out controller))
            {
                return controller;
            }

            // An item with no case here leaves controller null. A null result is returned and is
            // never cached.
            switch (forMenuItem)
            {
                case MenuItem.Playlists: controller = new PlaylistListController(); break;
                case MenuItem.Songs: controller = new SongListController(); break;
                case MenuItem.Genres: controller = new GenreListController(); break;
                case MenuItem.Favourites: controller = new FavouriteSongsController(); break;
                case MenuItem.Artists: controller = new ArtistListController(null, null); break;
                case MenuItem.Albums: controller = new AlbumListController(); break;
                case MenuItem.BPM: controller = new BPMListController(); break;
                case MenuItem.Skipped: controller = new SkippedSongsController(); break;
                case MenuItem.Account: controller = new AccountController(); break;
                case MenuItem.Downloads: controller = new DownloadsController(); break;
                case MenuItem.Preferences: controller = new PreferencesController(); break;
                case MenuItem.Contact: controller = new ContactController(); break;
                case MenuItem.About: controller = new AboutController(); break;
            }

            if (null != controller && true == canCache)
            {
                controllerCache[forMenuItem] = controller;
            }

            return controller;
        }

        public void SwitchToMenuItem(MenuItem item)
        {
            // Caching is off for menu switches, so each tap builds a new controller and the list
            // starts from a fresh state.
            var controller = GetController(item, false);

            if (null != controller)
            {
                CloseMenu();
                SwitchToController(controller);
            }
        }

        void OnDiskSpaceLimitReached(object sender, EventArgs e)
        {
            Async.DoOnMain(() =>
            {
                var alert = new Alert
                {
                    Title = Strings.DiskSpaceLimitReachedAlertTitle,
                    Message = Strings.DiskSpaceLimitReachedAlertMessage,
                    PrimaryButton = Strings.OKButtonLabel,
                    Cancellable = true
                };

                alert.Open(this);
            });
        }

        void OnDownloadServiceError(object sender, ErrorEventArgs e)
        {
            Async.DoOnMain(() =>
            {
                // The fixed connectivity message replaces the error text only when the device is
                // on cellular and cellular downloads are turned off in settings.
                var showCellularConnectivityMessage = Network.Reachability == NetworkReachability.ViaCellular && true == !Settings.Configuration.CellularDownloadsEnabled;

                var alert = new Alert
                {
                    Title = Strings.DownloadConnectivityAlertTitle,
                    Message = showCellularConnectivityMessage ? Strings.DownloadConnectivityAlertMessage : e.Message,
                    PrimaryButton = Strings.OKButtonLabel
                };

                alert.Open(this);
            });
        }

        void OnPlaybackError(object sender, ErrorEventArgs e)
        {
			Async.DoOnMain(() =>
			{
				var alert = new Alert
				{
					Title = Strings.PlaybackErrorAlertTitle,
					Message = e.Message,
					PrimaryButton = Strings.OKButtonLabel
				};

				alert.Open(this);
			});
        }

        void OnNowPlayingActioned(object sender, EventArgs e)
        {
            // Pushes the playback view onto the list column's navigation stack.
            listController.PushPlaybackController(true);
        }

        void OnStateChanged(object sender, PlaybackEngine.PlaybackStateChangedEventArgs e)
        {
            Log.Debug($"State changed to: {PlaybackEngine.Instance.CurrentState}");
        }
    }
}
