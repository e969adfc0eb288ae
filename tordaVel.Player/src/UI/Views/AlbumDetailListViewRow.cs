using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using WelbeBex.Graphics.Icons;
using WelbeBex.Xplat.UI;

namespace tordaVel.Player.UI.Views
{
	/// <summary>
	/// A row of an album's tracks. The track count takes the image's place in the first column, and
	/// the duration is the accessory.
	/// </summary>
	public class AlbumDetailListViewRow : ListViewRow
	{
		static XIconService Icon => Once<XIconService>.Get(() => (XIconService)App.ServiceProvider.GetService(typeof(XIconService)));

		public AlbumDetailListViewRow()
		{
			// A fixed width makes durations line up across rows.
			DurationLabel.Width = 50;
			DurationLabel.Margin = new Thickness(0, 0, 10, 0);

			// The row is rearranged only when its first child is a grid. Otherwise the image stays
			// and the count label is never added.
			if (Children[0] is Grid grid)
			{
				// Replace the image view (providing the default blank image with the track count
				ImageView.Image = Icon.Image("chevron-left", 20, Colour.Transparent);
				grid.Children.Remove(ImageView.AsNative());

				// Column 0 is swapped for a 25-wide column that holds only the count label.
				grid.ColumnDefinitions.RemoveAt(0);

				TrackCountLabel.RenderTransform = new TranslateTransform(8, 0); // label is top right aligned, so pin it in the picture spot
				Grid.SetColumn(TrackCountLabel, 0);
				grid.Children.Insert(0, TrackCountLabel);
				grid.ColumnDefinitions.Insert(0, new ColumnDefinition()
				{
					Width = new GridLength(25)
				});
			}
		}

		// After the label is attached to the grid it is laid out with the wrong offset,
		// so copy the text label's margin to keep it aligned with the first column.
		protected override System.Windows.Size ArrangeOverride(System.Windows.Size arrangeBounds)
		{
			var result = base.ArrangeOverride(arrangeBounds);
			TrackCountLabel.Margin = TextLabel.AsNative().Margin;
			return result;
		}

		public Label TrackCountLabel => trackCountLabel = trackCountLabel ?? this.CreateView<Label>();
		Label trackCountLabel;
		public Label DurationLabel => durationLabel = durationLabel ?? this.CreateView<Label>();
		Label durationLabel;

		public override void ConfigureDefaults()
		{
			base.ConfigureDefaults();

			TrackCountLabel.Font = TextLabel.Font;
			TrackCountLabel.TextColour = TextLabel.TextColour;
			TrackCountLabel.HorizontalGravity = HorizontalGravity.Right;

			DurationLabel.Font = DetailTextLabel.Font;
			DurationLabel.TextColour = DetailTextLabel.TextColour;
			DurationLabel.HorizontalGravity = HorizontalGravity.Left;

			AccessoryView = DurationLabel;
		}
	}
}
