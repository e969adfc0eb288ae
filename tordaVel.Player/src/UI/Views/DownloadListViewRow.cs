/*
 * Shows download progress for a subscription playlist as a list row: the playlist name, a line for
 * the current media item, a progress bar, and a percentage label at the right. The constructor
 * puts the bar and the percentage label inside the row's custom content view. Both sit in grid
 * cell 0,0, so they overlay the text, and margins keep them apart. BindProgress refreshes all four
 * parts from a progress event. Setting Playlist binds an empty progress event for that playlist,
 * which resets the row.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using tordaVel.Player.Models;
using tordaVel.Player.UI.Views;
using WelbeBex.Xplat.UI;
using WelbeBex.Xplat.UI.WPF;

namespace tordaVel.Player.UI.Views
{
	public class DownloadListViewRow : ListViewRow
	{
		private ILabel progressLabel;
		private IProgressBar progressBar;

		private SubscriptionPlaylist playlist;

		public DownloadListViewRow()
		{
			{
				// This is the width kept for the percentage label. The title's right margin is
				// this plus 10, here 60, so long names stop before the percentage.
				int progressLabelWidth = 50;

				TextLabel.AsNative<XLabel>(view => {
					view.GetParent().VerticalAlignment = VerticalAlignment.Top;
					view.RenderTransform = new TranslateTransform(0, 10);
					view.Margin = new Thickness(0, 0, progressLabelWidth + 10, 0);
				});

				DetailTextLabel.AsNative<XLabel>(view => {
					view.RenderTransform = new TranslateTransform(0, 12);
				});

				XContainerView customContentView = CustomContentView.AsNative<XContainerView>();

				ProgressBar.AsNative<XProgressBar>(view => {
					view.Margin = new Thickness(15, 40, 15, 0);
					Grid.SetRow(view, 0);
					Grid.SetColumn(view, 0);
					customContentView.Children.Add(view);
				});

				ProgressLabel.AsNative<XLabel>(view => {
					view.Width = progressLabelWidth;
					view.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
					view.VerticalAlignment = VerticalAlignment.Top;
					view.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Right;
					view.Margin = new Thickness(0, 13, 15, 0);
					Grid.SetRow(view, 0);
					Grid.SetColumn(view, 0);
					customContentView.Children.Add(view);
				});
			}
		}

		/// <summary>
		/// Created on first access, which is in the constructor, taking the detail label's font and
		/// the title label's colour at that moment.
		/// </summary>
		private ILabel ProgressLabel => progressLabel
			?? (progressLabel = this.CreateView<Label>(view => {
				view.Font = DetailTextLabel.Font;
				view.TextColour = TextLabel.TextColour;
				view.HorizontalGravity = HorizontalGravity.Right;
			}));

		private IProgressBar ProgressBar => progressBar 
			?? (progressBar = this.CreateView<tordaVel.Player.UI.Views.ProgressBar>());

		public void BindProgress(DownloadProgressEventArgs progress)
		{
			TextLabel.Text = progress.Playlist.Name;

			if (progress.MediaItem != null)
			{
				// Rounded to a whole percent, so 47.6 shows as 48.
				int percentComplete = (int) Math.Round(progress.MediaItemProgress.PercentComplete);

				DetailTextLabel.Text = string.Format(Strings.DownloadItemProgressLabel, percentComplete, progress.MediaItem?.Title);
			}
			else
			{
				DetailTextLabel.Text = "";
			}

			ProgressBar.SetProgress(progress.PlaylistProgress.RatioComplete, true);

			// A zero or negative playlist percentage shows the pending text instead of a figure.
			if (progress.PlaylistProgress.PercentComplete > 0f)
			{
				ProgressLabel.Text = $"{((int) Math.Round(progress.PlaylistProgress.PercentComplete))}%";
			}
			else
			{
				ProgressLabel.Text = Strings.DownloadPlaylistProgressLabelPending;
			}
		}

		public SubscriptionPlaylist Playlist
		{
			get => playlist;
			set
			{
				playlist = value;
				BindProgress(new DownloadProgressEventArgs(null, new ProgressInfo<long>(), playlist, new ProgressInfo<long>()));
			}
		}

		public override void ConfigureDefaults()
		{
			base.ConfigureDefaults();

			HighlightedBackgroundColour = BackgroundColour;

			ProgressLabel.Font = DetailTextLabel.Font;
			ProgressLabel.TextColour = DetailTextLabel.TextColour;

			AccessoryView = null;
		}
	}
}
