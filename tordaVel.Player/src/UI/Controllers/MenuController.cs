/*
 * Drives the side menu as a list-view binder. Its rows come from an item array whose entries
 * depend on two configuration flags. GetRowCount, BindRow and OnRowActioned all index the same
 * Items array, so a row's position always maps to the same menu item. Download events trigger a
 * reload of the list only when the undownloaded-item count changes, and that count is shown as a
 * badge on the Downloads row.
 */
using tordaVel.Player.Services;
using tordaVel.Player.UI.Views;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using WelbeBex.Xplat;
using WelbeBex.Xplat.UI;
using WelbeBex.Xplat.UI.WPF;
using Image = WelbeBex.Xplat.UI.Image;
using ListView = tordaVel.Player.UI.Views.ListView;
using ListViewRow = tordaVel.Player.UI.Views.ListViewRow;
using Size = WelbeBex.Xplat.UI.Size;
using WPFImage = System.Windows.Controls.Image;
using WPFStackPanel = System.Windows.Controls.StackPanel;

namespace tordaVel.Player.UI.Controllers
{
    public class MenuController : ViewController, IListViewBinder
    {
        readonly Size logoSize = new Size(103, 40);
		IImageView logoView;
        IListView menuList;
        int pendingDownloadCount;

		public override void ViewDidLoadNative()
        {
            base.ViewDidLoadNative();

            View.BackgroundColour = BrandColour.DarkGrey;

            menuList.AsNative<XListView>(view =>
			{
				View.AsNative<XContainerView>().Children.Add(view);
			});
        }

		void ConfigureNewNativeRow(XListViewRow row)
        {
            row.TextLabel.AsNative<XLabel>(view =>
            {
				// RenderTransform shifts only the drawn output and leaves layout unchanged, so the
				// label and icon move right by 10 and 13 without resizing the row.
				view.RenderTransform = new TranslateTransform(10, 0);
            });

            row.ImageView.AsNative<XImageView>(view =>
            {
                view.RenderTransform = new TranslateTransform(13, 0);
            });
		}

        private class MenuItemData
        {
            public MenuItem Item;
            public string Title;
            public string IconName;
        }
        /// <summary>
        /// The item list is built inside Once&lt;MenuItemData[]&gt;.Get. Favourites appears only
        /// with song favouriting enabled, and Skipped only with song blocking enabled. The order of
        /// the Add calls is the on-screen row order.
        /// </summary>
        MenuItemData[] Items
        {
            get
            {
                return Once<MenuItemData[]>.Get(() =>
                {
                    // The settings service is looked up from the app's service provider when the
                    // list is built, so the flags are read at that point.
                    var settings = (ISettingsService)App.ServiceProvider.GetService(typeof(ISettingsService));

					var itemList = new List<MenuItemData>();

                    itemList.Add(new MenuItemData { Item = MenuItem.Playlists, Title = Strings.MenuPlaylists, IconName = "list-alt" });
                    itemList.Add(new MenuItemData { Item = MenuItem.Songs, Title = Strings.MenuSongs, IconName = "music" });
                    itemList.Add(new MenuItemData { Item = MenuItem.Genres, Title = Strings.MenuGenres, IconName = "drum" });

                    if (settings.Configuration.SongFavouritingEnabled)
                    {
                        itemList.Add(new MenuItemData { Item = MenuItem.Favourites, Title = Strings.MenuFavourites, IconName = "star" });
                    }

                    itemList.Add(new MenuItemData { Item = MenuItem.Artists, Title = Strings.MenuArtists, IconName = "users" });
                    itemList.Add(new MenuItemData { Item = MenuItem.Albums, Title = Strings.MenuAlbums, IconName = "compact-disc" });
                    itemList.Add(new MenuItemData { Item = MenuItem.BPM, Title = Strings.MenuBPM, IconName = "heart-rate" });

                    if (settings.Configuration.SongBlockingEnabled)
                    {
                        itemList.Add(new MenuItemData { Item = MenuItem.Skipped, Title = Strings.MenuSkipped, IconName = "ban" });
                    }

                    itemList.Add(new MenuItemData { Item = MenuItem.Downloads, Title = Strings.MenuDownloads, IconName = "cloud-download" });
                    itemList.Add(new MenuItemData { Item = MenuItem.Account, Title = Strings.MenuAccount, IconName = "user-circle" });
                    itemList.Add(new MenuItemData { Item = MenuItem.Preferences, Title = Strings.MenuPreferences, IconName = "cog" });
                    itemList.Add(new MenuItemData { Item = MenuItem.Contact, Title = Strings.MenuContact, IconName = "envelope" });
                    itemList.Add(new MenuItemData { Item = MenuItem.About, Title = Strings.MenuAbout, IconName = "info-circle" });

                    return itemList.ToArray();
                });
            }
        }

		public override void ViewDidLoadShared()
        {
            base.ViewDidLoadShared();

            logoView = this.CreateView<IImageView>(view =>
            {
                view.Image = Image.FromBundle("logo");
            });

            menuList = this.CreateView<ListView>(view =>
            {
                // The controller binds its own list: row count, row creation, binding and taps all
                // come back to the IListViewBinder members below.
                view.Binder = this;
                view.HideRowSeparators = true;
            });
        }

        public override void PostViewDidLoadShared()
        {
            base.PostViewDidLoadShared();

			// The three download events all lead to ReloadMenu, which decides whether the badge
			// needs redrawing.
			DownloadService.DownloadsPending += OnDownloadsPending;
			DownloadService.DownloadProgressChanged += OnDownloadProgressChanged;
			DownloadService.DownloadsComplete += OnDownloadsComplete;
        }

        void OnDownloadsPending(object sender, DownloadsPendingEventArgs e)
        {
            ReloadMenu();
        }

        void OnDownloadProgressChanged(object sender, DownloadProgressEventArgs e)
        {
            ReloadMenu();
        }

        void OnDownloadsComplete(object sender, EventArgs e)
        {
            ReloadMenu();
        }

        void ReloadMenu()
        {
            Async.DoOnMain(() =>
            {
				// The count is fetched on the main thread. The list reloads only when the count
				// differs from the last one seen. For example, progress events that keep the count
				// at 5 do nothing, and a drop to 4 reloads the list so the badge shows 4.
				var newPendingDownloadCount = MediaLibrary.GetUndownloadedItemCount();

                if (newPendingDownloadCount != pendingDownloadCount)
                {
					pendingDownloadCount = newPendingDownloadCount;
                    menuList.NotifyDataChanged();
                }
            });
        }

        #region IListViewBinder

        public int GetRowCount(int section)
        {
            return Items.Length;
        }

        public int GetRowHeight(RowPath rowPath)
        {
            // Every row has the same fixed height of 45.
            return 45;
        }

        public IListViewRow CreateRow(Type rowType)
        {
            return this.CreateView<ListViewRow>(view =>
            {
                view.BackgroundColour = Colour.Transparent;
                // Highlighted rows use a darker shade of the menu's dark grey background, and
                // normal rows stay transparent so that background shows through.
                view.HighlightedBackgroundColour = BrandColour.DarkGrey.DarkerShade(0.5f);
                view.ImageView.ScaleMode = ImageScaleMode.None;
                view.TextLabel.TextColour = Colour.White;
                view.TextLabel.Font = BrandFont.ProximaNovaBold(17);
                ConfigureNewNativeRow(view);
            });
        }

        public void BindRow(RowPath rowPath, IListViewRow row)
        {
            var item = Items[rowPath.Row];

            row.ImageView.Image = ViewController.Icon.Image(item.IconName, 19, Colour.White);

            row.TextLabel.Text = item.Title;
            // The accessory is cleared before any badge is added, so only the Downloads row can
            // show one. When the count reaches 0, the badge goes away on the next bind.
            row.AccessoryView = null;

            if (MenuItem.Downloads == item.Item && 0 < pendingDownloadCount)
            {
                var countBadge = this.CreateView<DownloadCountBadge>(null);
                countBadge.Text = pendingDownloadCount.ToString();
                row.AccessoryView = countBadge;
            }
        }

        public void OnRowActioned(RowPath rowPath)
        {
            var item = Items[rowPath.Row];
            // Passes the tapped item to the main window, which builds a new controller for it and
            // puts it in the list column.
            Application.MainWindowController.SwitchToMenuItem(item.Item);
        }

        #endregion
    }
}
