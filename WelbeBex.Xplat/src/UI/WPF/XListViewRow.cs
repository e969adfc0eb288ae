/*
 * Lays out a list row as an image, a text and detail label stack, and an accessory holder. These
 * sit in three columns of an inner grid placed in the row's only cell. Column widths and label row
 * heights are not fixed at construction. ArrangeOverride recomputes them on every arrange from
 * whether an image, text and accessory are present. Moving the mouse over the row switches to the
 * highlighted background, and leaving restores BackgroundColour. CustomContentView, when first
 * read, is added to the same cell after the standard layout, so it is drawn on top of it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using WelbeBex.Xplat.UI;

namespace WelbeBex.Xplat.UI.WPF
{
	public class XListViewRow : Grid, IListViewRow
	{
		/// <summary>
		/// Holds the image, label and accessory columns. CustomContentView shares its cell.
		/// </summary>
		private Grid standardLayout;
		private XContainerView customContentView;

		private ColumnDefinition imageColumnDefinition;
		private ColumnDefinition labelColumnDefinition;
		private ColumnDefinition accessoryColumnDefinition;

		private RowDefinition textRowDefinition;
		private RowDefinition detailTextRowDefinition;

		private Grid accessoryHolder;
		private FrameworkElement accessoryView;
		
		/// <summary>
		/// Kept separately from Background so the mouse-leave handler can restore it after
		/// highlighting.
		/// </summary>
		private Colour backgroundColour;
		private Colour highlightedBackgroundColour;
		
		#region Constructor
		public XListViewRow()
		{
			SnapsToDevicePixels = true;
			BackgroundColour = WelbeBex.Xplat.UI.Colour.White;
		
			// Standard layout
			standardLayout = new Grid();
			standardLayout.SnapsToDevicePixels = true;
			Grid.SetRow(standardLayout, 0);
			Grid.SetColumn(standardLayout, 0);
			Children.Add(standardLayout);
		
			// Widths are left unset here. ArrangeOverride assigns all three before each arrange.
			standardLayout.ColumnDefinitions.Add(imageColumnDefinition = new ColumnDefinition());
			standardLayout.ColumnDefinitions.Add(labelColumnDefinition = new ColumnDefinition());
			standardLayout.ColumnDefinitions.Add(accessoryColumnDefinition = new ColumnDefinition());
		
			// Image
			ImageView = this.CreateView<XImageView>((view) => {
				view.ScaleMode = ImageScaleMode.AspectFill;
				Grid.SetColumn(view, 0);
				standardLayout.Children.Add(view);
			});
		
			// Text
			var labelLayout = new Grid();
			labelLayout.SnapsToDevicePixels = true;
			labelLayout.VerticalAlignment = VerticalAlignment.Center;
			
			labelLayout.RowDefinitions.Add(textRowDefinition = new RowDefinition());
			labelLayout.RowDefinitions.Add(detailTextRowDefinition = new RowDefinition());
			Grid.SetColumn(labelLayout, 1);
			standardLayout.Children.Add(labelLayout);
		
			TextLabel = this.CreateView<XLabel>((view) => {
				view.Padding = new EdgeInsets( 15, 0, 15, 0 );
				Grid.SetRow(view, 0);
				labelLayout.Children.Add(view);
			});
			DetailTextLabel = this.CreateView<XLabel>((view) => {
				view.Padding = new EdgeInsets( 15, 0, 15, 0 );
				Grid.SetRow(view, 1);
				labelLayout.Children.Add(view);
			});
	
			// Accessory
			accessoryHolder = new Grid();
			accessoryHolder.SnapsToDevicePixels = true;
			accessoryHolder.VerticalAlignment = VerticalAlignment.Center;
			Grid.SetColumn(accessoryHolder, 2);
			standardLayout.Children.Add(accessoryHolder);
		}
		#endregion

		/// <summary>
		/// Set by XListView on every prepare, and used by GetRowAtPath to find a realized row.
		/// </summary>
		internal RowPath RowPath { get; set; }

		protected override void OnMouseMove(System.Windows.Input.MouseEventArgs e)
		{
			base.OnMouseMove(e);
			
			// Applied on every mouse move inside the row, not only on entry.
			this.Background = (System.Windows.Media.SolidColorBrush)HighlightedBackgroundColour;
		}

		protected override void OnMouseLeave(System.Windows.Input.MouseEventArgs e)
		{
			base.OnMouseLeave(e);
			
			this.Background = (System.Windows.Media.SolidColorBrush)BackgroundColour;
		}

		protected override System.Windows.Size ArrangeOverride(System.Windows.Size arrangeBounds)
		{
			var hasImage = ImageView.Image != null;
			var hasText = !String.IsNullOrWhiteSpace(TextLabel.Text);
			var hasDetailText = !String.IsNullOrWhiteSpace(DetailTextLabel.Text);
		
			var hasAccessoryView = accessoryView != null;
		
			// The image column is as wide as the image but capped at the row height. For example,
			// a 64-wide image in a 44-high row gets 44. Without an image it gets 0.
			imageColumnDefinition.Width = new GridLength(hasImage ? ImageView.Image.Width < arrangeBounds.Height ? ImageView.Image.Width : arrangeBounds.Height : 0);
			labelColumnDefinition.Width = new GridLength(1, GridUnitType.Star);
			// The accessory's measured width is used once it is known, with its set Width before
			// that. A fixed 15 is always added, so a row without an accessory still has a 15-wide
			// right column.
			accessoryColumnDefinition.Width = new GridLength((hasAccessoryView ? (this.accessoryView.ActualWidth > 0 ? this.accessoryView.ActualWidth : this.accessoryView.Width) : 0) + 15);
		
			// Content
			ImageView.AsNative<XImageView>((view) => {
				view.Visibility = hasImage ? Visibility.Visible : Visibility.Collapsed;
			});

			TextLabel.AsNative<XLabel>((view) => {
				if (hasText) {
					view.Visibility = Visibility.Visible;
					// Present labels share the label stack equally as star rows. An absent label's
					// row gets zero height, so a single label fills the stack and is centred by
					// labelLayout.
					textRowDefinition.Height = new GridLength(hasDetailText ? 1 : 1, GridUnitType.Star);
					view.Margin = new Thickness(0, 2, 0, 0);
				}
				else {
					textRowDefinition.Height = new GridLength(0);
				}
			});
			DetailTextLabel.AsNative<XLabel>((view) => {
				if (hasDetailText) {
					view.Visibility = Visibility.Visible;
					detailTextRowDefinition.Height = new GridLength(hasText ? 1 : 1, GridUnitType.Star);
				}
				else 
				{
					detailTextRowDefinition.Height = new GridLength(0);
				}
			});
			
			// Column and row sizes must be set before the base arrange, which positions the
			// children using them.
			return base.ArrangeOverride(arrangeBounds);
		}
		
		#region IView Implementation
		public bool IsHidden
		{
			get { return this.Visibility == Visibility.Collapsed; }
			set { this.Visibility = value ? Visibility.Collapsed : Visibility.Visible; }
		}
		
		public int Width
		{
			get { return (int)this.GetWidth(); }
			set { base.Width = value; }
		}
		
		public int Height
		{
			get { return (int)this.GetHeight(); }
			set { base.Height = value; }
		}

		public float WidthFloat
		{
			get { return this.GetWidth(); }
		}
		
		public float HeightFloat
		{
			get { return this.GetHeight(); }
		}
		
		public Colour BackgroundColour
		{
			get { return backgroundColour; }
			set {
				backgroundColour = value;
				this.Background = (System.Windows.Media.SolidColorBrush)value;
			}
		}
		#endregion

		public virtual void ConfigureDefaults() { }

		#region IListViewRow Implementation
		public Colour HighlightedBackgroundColour
		{
			get { return highlightedBackgroundColour; }
			set { highlightedBackgroundColour = value; }
		}

		public IImageView ImageView { get; private set; }
		public ILabel TextLabel { get; private set; }
		public ILabel DetailTextLabel { get; private set; }

		public IView AccessoryView
		{
			get { return accessoryView as IView; }
			set {
				// Checked before anything changes, so a rejected value leaves the current
				// accessory in place.
				if (value != null && !(value is FrameworkElement)) {
					throw new ArgumentException("AccessoryView must be a FrameworkElement subclass.", "value");
				}

				// Setting null only clears the holder, and its column shrinks back to 15 on the
				// next arrange.
				accessoryHolder.Children.Clear();

				accessoryView = (FrameworkElement)value;
				if (value != null) {
					accessoryHolder.Children.Add(accessoryView);
				}
			}
		}
		
		public IContainerView CustomContentView { 
			get {
				// Created on first read only. Rows that never touch it have no overlay.
				if (this.customContentView == null) {
					customContentView = new XContainerView();
					Grid.SetRow(customContentView, 0);
					Grid.SetColumn(customContentView, 0);
					Children.Add(customContentView);
				}
				return this.customContentView; 
			}
		}
		#endregion
		
	}
}
