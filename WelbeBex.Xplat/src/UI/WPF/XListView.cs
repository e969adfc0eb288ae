/*
 * Feeds a WPF ListView from an IListViewBinder by flattening the binder's sections into one list
 * of Item entries: an optional header, then a section header followed by its rows for each
 * section, then an optional footer. Each entry's index is its position. The list maps positions
 * and RowPaths back and forth by walking this flat sequence. When WPF prepares a container for an
 * entry, the list sizes it, reuses or creates the matching row or section header view, and has the
 * binder fill it. Assigning Binder, including through NotifyDataChanged, swaps in a fresh item
 * source. That is how section and row counts are re-read.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Threading;
using WelbeBex.Xplat.UI;
using WelbeBex.Xplat.UI.WPF;
using MahApps.Metro.Controls;
using System.Windows;
using System.Linq;


namespace WelbeBex.Xplat.UI.WPF
{
	public class XListView : ListView, IListView
	{
		/// <summary>
		/// Read only when a container is created, so a later change affects new containers but not
		/// ones already built.
		/// </summary>
		private Colour rowSeparatorColour = Colour.Transparent;

		public XListView()
		{
			// With horizontal scrolling disabled, items are measured to the viewport width, so
			// stretched rows fill the list instead of growing sideways.
			SetValue(ScrollViewer.HorizontalScrollBarVisibilityProperty, ScrollBarVisibility.Disabled);

			SnapsToDevicePixels = true;
			BackgroundColour = Colour.Transparent;
			BorderThickness = new System.Windows.Thickness(0);
			Padding = new System.Windows.Thickness(-1);
			Margin = new System.Windows.Thickness(0);
			SelectionMode = System.Windows.Controls.SelectionMode.Single;

			Loaded += ViewLoaded;
		}

		/// <summary>
		/// Returns RowPath.Empty when ItemsSource is not the binder-backed source, for example
		/// before Binder is set.
		/// </summary>
		public RowPath RowPathFromPosition(int position)
		{
			BinderItemsSource source = (ItemsSource as BinderItemsSource);
			return source != null ? source.RowPathFromPosition(position) : RowPath.Empty;
		}

		/// <summary>
		/// Returns -1 both when no binder is attached and when the path matches no entry.
		/// </summary>
		public int PositionFromRowPath(RowPath rowPath)
		{
			BinderItemsSource source = (ItemsSource as BinderItemsSource);
			return source != null ? source.PositionFromRowPath(rowPath) : -1;
		}

		// Other voodoo
		protected override void OnSelectionChanged(SelectionChangedEventArgs e)
		{
			base.OnSelectionChanged(e);
			// Selection is cleared straight after every change, so no row stays selected.
			// Selecting the same row again can therefore raise another selection change.
			SelectedItem = null;
		}

		/// <summary>
		/// Each container starts collapsed with zero border and padding.
		/// PrepareContainerForItemOverride makes it visible only once it has a positive height.
		/// </summary>
		protected override DependencyObject GetContainerForItemOverride()
		{
			ListViewItem viewItem = new ListViewItem();
			viewItem.SnapsToDevicePixels = true;
			viewItem.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Stretch;
			viewItem.VerticalContentAlignment = System.Windows.VerticalAlignment.Stretch;
			viewItem.Background = (System.Windows.Media.SolidColorBrush)Colour.Transparent;
			viewItem.BorderThickness = new System.Windows.Thickness(0);
			// The separator brush is fixed here. PrepareContainerForItemOverride only toggles the
			// top border thickness that shows it.
			viewItem.BorderBrush = (System.Windows.Media.SolidColorBrush)RowSeparatorColour;
			viewItem.Margin = new System.Windows.Thickness(0);
			viewItem.Padding = new System.Windows.Thickness(0);
			viewItem.Visibility = System.Windows.Visibility.Collapsed;
			viewItem.FocusVisualStyle = null; // Removes dotted square around items
			return viewItem;
		}

		protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
		{
			if (item is Item) 
			{
				var typedItem = (Item)item;
				var viewItem = (ListViewItem)element;
				var itemType = typedItem.Type;
				switch (itemType)
				{
					case ItemType.Row: 
					{
						// A row's height comes from the binder per path. Position is the entry's
						// index in the flat list, so it converts directly to a section and row.
						var rowPath = RowPathFromPosition(typedItem.Position);
						viewItem.Height = Binder.GetRowHeight(rowPath);
					
						// Recycled containers keep their content, so an existing XListViewRow is
						// rebound instead of asking the binder to create a new one.
						if (viewItem.Content == null || !(viewItem.Content is XListViewRow)) {
							viewItem.Content = (XListViewRow)Binder.CreateRowWithTypeCheck(typeof(XListViewRow), rowPath);
						}
					
						var row = ((XListViewRow)viewItem.Content);
						// The stored path lets GetRowAtPath match realized rows without going back
						// to the item source.
						row.RowPath = rowPath;
						// The separator is a one-pixel top border, so the first row of each
						// section also gets one above it unless separators are hidden.
						viewItem.BorderThickness = new System.Windows.Thickness(0, HideRowSeparators ? 0 : 1, 0, 0);
						
						Binder.BindRow(rowPath, row);
						
						// Action handling
						viewItem.Selected += delegate(object sender, RoutedEventArgs e) {
							Binder.OnRowActioned(rowPath);
						};
					}
					break;
				
					case ItemType.SectionHeader:
					{
						// A disabled container cannot be selected, so section headers never
						// trigger the row action.
						viewItem.IsEnabled = false;
						RowPath rowPath = RowPathFromPosition(typedItem.Position);
						viewItem.Height = Binder.GetSectionHeaderHeight(rowPath.Section);
					
						if (viewItem.Content == null || !(viewItem.Content is XListViewSectionHeader)) {
							viewItem.Content = (XListViewSectionHeader)Binder.CreateSectionHeaderWithTypeCheck(typeof(XListViewSectionHeader), rowPath.Section);
						}
					
						var header = ((XListViewSectionHeader)viewItem.Content);
						Binder.BindSectionHeader(rowPath.Section, header);
					}
					break;
				
					case ItemType.Header:
						FrameworkElement headerView = HeaderView as System.Windows.FrameworkElement;
						viewItem.Content = headerView;
						// Header and footer content is the caller's own view. Its measured height
						// is preferred, with the explicitly set Height as a fallback.
						viewItem.Height = (headerView != null) ? headerView.ActualHeight : 0;
						
						// For some reason Actual Height sometimes returns zero at this stage, so we use the specified height instead if so	
						if (viewItem.Height == 0)
							viewItem.Height = (headerView != null) ? headerView.Height : 0;
						break;
				
					case ItemType.Footer:
						FrameworkElement footerView = FooterView as System.Windows.FrameworkElement;
						viewItem.Content = footerView;
						viewItem.Height = footerView != null ? footerView.ActualHeight : 0;
						
						// For some reason Actual Height sometimes returns zero at this stage, so we use the specified height instead if so	
						if (viewItem.Height == 0)
							viewItem.Height = footerView != null ? footerView.Height : 0;
						break;
				}
				
				// A header whose ActualHeight is 0 and whose Height was never set ends up with NaN
				// here. NaN is not greater than 0, so that header stays collapsed.
				viewItem.Visibility = viewItem.Height > 0.0 ? Visibility.Visible : Visibility.Collapsed;
			}
			else
			{
				// Objects that are not Item entries only occur if ItemsSource was set to something
				// other than a binder source. They get standard ListView handling.
				base.PrepareContainerForItemOverride(element, item);
			}
		}

		// Set up
		void ViewLoaded(object sender, RoutedEventArgs e)
		{
			ScrollViewer srv = this.FindDescendant<ScrollViewer>();
		}

		#region IView Implementation
		public bool IsHidden
		{
			get { return this.Visibility == Visibility.Collapsed; }
			set { this.Visibility = value ? Visibility.Collapsed : Visibility.Visible; }
		}
		
		/// <summary>
		/// The float width from GetWidth is truncated toward zero, for example 120.7 becomes 120.
		/// WidthFloat keeps the fraction.
		/// </summary>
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
			// Only a solid brush has a single colour, so any other or missing brush reads back as
			// Transparent.
			get { return (((Background as System.Windows.Media.SolidColorBrush)?.Color) ?? Colour.Transparent); }
			set { this.Background = (System.Windows.Media.SolidColorBrush)value; }
		}
		#endregion
		
		public virtual void ConfigureDefaults() { }
		#region IListView Implementation
		public IListViewBinder Binder
		{
			// Null when ItemsSource is not a binder source.
			get { return (ItemsSource as BinderItemsSource)?.Binder; }
			// Each assignment builds a new source, which rereads section and row counts from the
			// binder and makes WPF regenerate every container.
			set { this.ItemsSource = new BinderItemsSource(this, value); }
		}

		public bool HideRowSeparators { get; set; }

		public Colour RowSeparatorColour
		{
			get { return rowSeparatorColour; }
			set { rowSeparatorColour = value; }
		}

		public List<IListViewRow> VisibleRows
		{
			get {
				// A row counts as visible if it is shown and either its top-left or its
				// bottom-right corner lies within the list's own bounds. Partly scrolled rows are
				// included.
				Func<FrameworkElement, bool> isInBounds = (element) => {
					// If the element is not visible
					if (!element.IsVisible) return false;
					
					Rect elementBounds = element.TransformToAncestor(this).TransformBounds(new Rect( 0, 0, element.ActualWidth, element.ActualHeight ));
					Rect listBounds = new Rect(0, 0, ActualWidth, ActualHeight);
					return listBounds.Contains(elementBounds.TopLeft) || listBounds.Contains(elementBounds.BottomRight); 
				};
				
				var visibleRows = new List<IListViewRow>();
				
				// Only rows currently in the visual tree are found, so rows WPF has not realized
				// never appear.
				foreach (XListViewRow row in this.FindDescendants<XListViewRow>()) {
					if (isInBounds(row))
						visibleRows.Add(row);
				}
				return visibleRows;
			}
		}
		
		public IView HeaderView { get; set; }
		public IView FooterView { get; set; }

		public void NotifyDataChanged()
		{
			// Reassigning the same binder is enough, because the Binder setter always creates a
			// fresh item source.
			this.Binder = this.Binder;
		}

		public IListViewRow GetRowAtPath(RowPath rowPath)
		{
			// This can give strange results if we're not confident the information we have is accurate
			foreach (XListViewRow row in VisibleRows) {
				if (row.RowPath == rowPath)
					return row;
			}
			
			// For a path that is not on screen, a detached container is built and prepared. The
			// binder creates and binds a new row that is not part of the list's visual tree.
			int position = PositionFromRowPath(rowPath);
			if (position > -1) {
				ListViewItem viewItem = (ListViewItem)this.GetContainerForItemOverride();
				this.PrepareContainerForItemOverride(viewItem, new Item(ItemType.Row, position));
				
				return viewItem.Content as IListViewRow;
			}
			
			return null;
		}
		#endregion
		
		enum ItemType 
		{
			Header,
			SectionHeader,
			Row,
			Footer
		}
		
		struct Item 
		{
			public ItemType Type;
			public int Position;
			
			public Item (ItemType type, int position)
			{
				this.Type = type;
				this.Position = position;
			}
		}
		
		/// <summary>
		/// Entries are Item values whose Position equals their index. Reads go through the cached
		/// ItemTypes sequence, which is built once per instance.
		/// </summary>
		class BinderItemsSource : List<Item>
		{
			/// <summary>
			/// Must still be alive when RebuildItemTypes runs, because it reads HeaderView and
			/// FooterView from the list.
			/// </summary>
			private WeakReference<XListView> listViewRef; // LV holds reference to binder and binder to LV, so we need a WR to avoid a retain cycle
			private IListViewBinder binder;
			private List<ItemType> itemTypes;
		
			public BinderItemsSource(XListView listView, IListViewBinder binder) 
			{
				this.listViewRef = new WeakReference<XListView>(listView);
				this.binder = binder;
				this.RebuildItemTypes();
			
				foreach (var itemType in ItemTypes) {
					// Count before Add equals the index the item is about to take, so Position
					// always matches its own index.
					Add(new Item(itemType, this.Count));
				}
			}
		
			public IListViewBinder Binder { get { return binder; } }
		
			private List<ItemType> ItemTypes {
				get {
					if (itemTypes == null) {
						RebuildItemTypes();
					}
					return itemTypes;
				}
			}

			private XListView GetListView()
			{
				XListView result;
				listViewRef.TryGetTarget(out result);
				return result;
			}

			void RebuildItemTypes()
			{
				itemTypes = new List<ItemType>();
				
				var listView = GetListView();
				if (listView.HeaderView != null)
					itemTypes.Add(ItemType.Header);
		
				// GetSectionCount is called on every pass of the outer loop, and GetRowCount(i) on
				// every pass of the inner loop.
				for (int i = 0; i < binder.GetSectionCount(); i++) 
				 {
					itemTypes.Add(ItemType.SectionHeader);
			
					for (int j = 0; j < binder.GetRowCount(i); j++) {
						itemTypes.Add(ItemType.Row);
					}
				 }
				
				if (listView.FooterView != null)
					itemTypes.Add(ItemType.Footer);
			}

			public RowPath RowPathFromPosition(int position)
			{
				int sectionIndex = -1;
				int rowIndex = -1;

				// Counts section headers and rows up to and including position. For Header,
				// SectionHeader, Row, Row, SectionHeader, Row, position 3 gives (0,1), position 1
				// gives (0,-1) and position 0 gives (-1,-1). A position past the end throws from
				// the list indexer.
				for (var i = 0; i <= position; i++) {
					if (ItemTypes[i] == ItemType.SectionHeader) {
						++sectionIndex;
						rowIndex = -1;
					}
					else if (ItemTypes[i] == ItemType.Row) {
						++rowIndex;
					}
				}

				return new RowPath(sectionIndex, rowIndex);
			}

			public int PositionFromRowPath(RowPath rowPath)
			{
				int result = -1;
				RowPath current = RowPath.Empty;

				// Builds the same running section and row counter as RowPathFromPosition and
				// returns the first index where it equals rowPath. The match depends on
				// RowPath.Empty being the counter's starting value.
				foreach (ItemType itemType in ItemTypes) {
					++result; // Increment early since we are counting position
					if (itemType == ItemType.SectionHeader) {
						++current.Section;
						current.Row = -1;
					}
					else if (itemType == ItemType.Row) {
						++current.Row;
					}

					if (current == rowPath)
						return result;
				}

				return -1;
			}
		}
	}
}
