/*
 * Base controller for a list screen that loads its items asynchronously, shows a spinner while
 * loading, then shows either the list or a "no data" label. ViewDidLoadShared creates the spinner,
 * list and label, and ViewDidLoadNative adds them to the container view, so the native step needs
 * the shared step to have run first. When searchable or given an accessory view, the list gets a
 * header holding a search bar and that view. The controller binds itself to the list and supplies
 * section and row counts, heights and row views. Focusing the search field fades in a dark mask
 * hosting a SearchController that receives typed text.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Nito.AsyncEx;
using WelbeBex.Xplat;
using WelbeBex.Xplat.UI;
using WelbeBex.Xplat.UI.WPF;
using tordaVel.Player.UI.Views;
using Thickness = System.Windows.Thickness;
using Visibility = System.Windows.Visibility;
using HorizontalAlignment = System.Windows.HorizontalAlignment;
using GridLength = System.Windows.GridLength;
using GridUnitType = System.Windows.GridUnitType;
using UIElement = System.Windows.UIElement;
using FrameworkElement = System.Windows.FrameworkElement;
using Duration = System.Windows.Duration;
using StackPanel = System.Windows.Controls.StackPanel;
using Orientation = System.Windows.Controls.Orientation;
using ColumnDefinition = System.Windows.Controls.ColumnDefinition;
using Grid = System.Windows.Controls.Grid;
using SolidColorBrush = System.Windows.Media.SolidColorBrush;

namespace tordaVel.Player.UI.Controllers
{
	/// <summary>
	/// Subclasses must override LoadData and BindRow; the other list callbacks default to one
	/// untitled section with 49-high rows.
	/// </summary>
	public abstract class ListController<T> : ViewController, IListController, IListViewBinder
	{
		private LayoutGrid searchLayout = null;
		private XContainerView searchMask;
		private XTextField searchField;
		private XTextButton searchCancelButton;
		private ISpinner loadSpinner;
		private IListView listView;
		private ILabel noDataLabel;
		private SearchController searchController;

		public IListView ListView
		{
			get
			{
				return listView;
			}
		}

		protected virtual IView ListHeaderAccessoryView
		{
			get
			{
				return null;
			}
		}

		public virtual bool IsSearchable
		{
			get
			{
				return false;
			}
		}

		protected virtual string NoDataText
		{
			get
			{
				return Strings.NoListItemsDefaultLabel;
			}
		}

		public abstract void BindRow(RowPath rowPath, IListViewRow row);

		public List<T> Data { get; private set; }

		public override void ViewDidLoadNative()
		{
			base.ViewDidLoadNative();
			loadSpinner.AsNative<XSpinner>(delegate(XSpinner view)
			{
				View.AsNative<XContainerView>().Children.Add(view);
			});
			IView listHeaderAccessoryView = this.ListHeaderAccessoryView;
			if (this.IsSearchable || listHeaderAccessoryView != null)
			{
				StackPanel listHeader = new StackPanel
				{
					Orientation = Orientation.Vertical,
					HorizontalAlignment = HorizontalAlignment.Stretch,
					Background = (SolidColorBrush)BrandColour.DarkGrey
				};
				// The header container starts at height 0 and grows by each part added below, e.g.
				// a 49-high search bar plus a 30-high accessory view gives a 79-high header.
				listView.HeaderView = this.CreateView<XContainerView>(view =>
				{
					view.Height = 0;

					view.Children.Add(listHeader);
				});
				if (this.IsSearchable)
				{
					searchLayout = new LayoutGrid
					{
						Background = (SolidColorBrush)BrandColour.MediumGrey,
						Height = 49.0
					};
					// Column 0 is star-sized, so the field fills the remaining width, while the
					// auto column 1 takes only the cancel button's width, which is nothing while
					// the button is collapsed.
					searchLayout.ColumnDefinitions.Add(new ColumnDefinition
					{
						Width = new GridLength(1.0, GridUnitType.Star)
					});
					searchLayout.ColumnDefinitions.Add(new ColumnDefinition
					{
						Width = new GridLength(0.0, GridUnitType.Auto)
					});
					listHeader.Children.Add(searchLayout);
					listView.HeaderView.AsNative().Height += searchLayout.Height;
					searchField = this.CreateView<XTextField>(view =>
					{
						view.Margin = new Thickness(8.0);
						view.BorderWidth = 0f;
						view.CornerRadius = 7f;
						view.Font = BrandFont.ProximaNovaRegular(15f);
						view.PlaceholderText = Strings.SearchFieldPlaceholder;
						view.GotFocus += OnSearchFieldGotFocus;
						view.TextChanged += OnSearchFieldTextChanged;
						view.LostFocus += OnSearchFieldLostFocus;
						searchLayout.Children.Add(view);
						Grid.SetColumn(view, 0);
					});
					searchCancelButton = this.CreateView<XTextButton>(view =>
					{
						view.Margin = new Thickness(0.0, 0.0, 8.0, 0.0);
						view.BorderWidth = 0f;
						view.BackgroundColour = Colour.Transparent;
						view.HighlightedBackgroundColour = Colour.Transparent;
						view.TextColour = Colour.White;
						view.HighlightedTextColour = BrandColour.Pink;
						view.Text = Strings.CancelButtonLabel;
						view.Visibility = Visibility.Collapsed;
						view.Actioned += OnSearchCancelButtonActioned;
						searchLayout.Children.Add(view);
						Grid.SetColumn(view, 1);
					});
				}

				if (listHeaderAccessoryView != null)
				{
					listHeader.Children.Add(listHeaderAccessoryView.AsNative());
					listView.HeaderView.AsNative().Height += listHeaderAccessoryView.Height;
				}
			}
			listView.AsNative((FrameworkElement view) =>
			{
				View.AsNative<XContainerView>().Children.Add(view);
			});
			noDataLabel.AsNative((FrameworkElement view) =>
			{
				View.AsNative<XContainerView>().Children.Add(view);
			});
		}

		private void OnSearchFieldGotFocus(object sender, System.Windows.RoutedEventArgs e)
		{
			this.PresentSearch(null);
		}

		private void OnSearchFieldLostFocus(object sender, System.Windows.RoutedEventArgs e)
		{
			this.DismissKeyboard();
		}

		/// <summary>
		/// Detaches the handlers attached in ViewDidLoadNative. Both fields stay null when the list
		/// is not searchable, so the checks skip that case.
		/// </summary>
		public override void ViewDidUnloadNative()
		{
			if (this.searchField != null)
			{
				searchField.AsNative<XTextField>((XTextField view) =>
				{
					view.GotFocus -= OnSearchFieldGotFocus;
					view.TextChanged -= OnSearchFieldTextChanged;
					view.LostFocus -= OnSearchFieldLostFocus;
				});
			}
			if (this.searchCancelButton != null)
			{
				searchCancelButton.Actioned -= OnSearchCancelButtonActioned;
			}
			base.ViewDidUnloadNative();
		}

		/// <summary>
		/// Loaded with items shows the list. Loaded but empty shows the label. Data still null
		/// hides both.
		/// </summary>
		private void SetDataViewVisibility(bool dataHasLoaded, bool isEmptyData)
		{
			listView.IsHidden = !dataHasLoaded || isEmptyData;
			noDataLabel.IsHidden = !dataHasLoaded || !isEmptyData;
		}

		/// <summary>
		/// Builds the mask only on first use. Its top margin equals the search bar's rendered
		/// height, so the bar stays uncovered above it.
		/// </summary>
		public void PresentSearch(Action completion)
		{
			if (this.searchMask == null)
			{
				searchMask = this.CreateView<XContainerView>(view =>
				{
					view.Margin = new Thickness(0.0, searchLayout.ActualHeight, 0.0, 0.0);
					view.BackgroundColour = Colour.Black.WithAlpha(0.8);
					View.AsNative<XContainerView>().Children.Add(view);
				});
			}
			if (this.searchController == null)
			{
				searchController = new SearchController(null);

				searchMask.Children.Add(searchController);
			}
			searchCancelButton.AsNative().Visibility = Visibility.Visible;
			// Opacity is reset to 0 before the fade-in, so each presentation animates from fully
			// transparent.
			searchMask.Opacity = 0.0;
			searchMask.Visibility = Visibility.Visible;
			searchMask.BeginAnimation(UIElement.OpacityProperty, new System.Windows.Media.Animation.DoubleAnimation
			{
				To = 1.0,
				Duration = new Duration(Constants.ViewControllerAnimationDuration)
			});
			searchMask.MouseDown -= OnSearchMaskClick;    // Once, however often the field gets the focus
			searchMask.MouseDown += OnSearchMaskClick;
		}

		/// <summary>
		/// The controller field is cleared first. Emptying the search text below can raise
		/// TextChanged, and OnSearchFieldTextChanged then finds null and forwards nothing to a
		/// controller that is being removed.
		/// </summary>
		public void DismissSearch(Action completion)
		{
			SearchController searchController = this.searchController;
			this.searchController = null;
			searchMask.BeginAnimation(UIElement.OpacityProperty, new System.Windows.Media.Animation.DoubleAnimation
			{
				To = 0.0,
				Duration = new Duration(Constants.ViewControllerAnimationDuration)
			});
			searchMask.MouseDown -= OnSearchMaskClick;
			// Collapsing waits for the fade-out to finish; collapsing at once would cut the
			// animation off.
			Async.DoAfter(Constants.ViewControllerAnimationDuration, delegate
			{
				searchMask.Visibility = Visibility.Collapsed;
			});
			searchField.Text = "";
			// Moves keyboard focus off the field, so focusing it again raises GotFocus and
			// presents search anew.
			searchField.AsNative().MoveFocus(new System.Windows.Input.TraversalRequest(System.Windows.Input.FocusNavigationDirection.Down));

			searchCancelButton.AsNative().Visibility = Visibility.Collapsed;

			searchMask.Children.Remove(searchController);

			this.DismissKeyboard();
		}

		private void OnSearchMaskClick(object sender, System.EventArgs e)
		{
			this.DismissSearch(null);
		}

		public override void ViewDidLoadShared()
		{
			base.ViewDidLoadShared();
			View.BackgroundColour = HardwareInfo.IsPhone() ? BrandColour.DarkGrey : BrandColour.MediumGrey;
			loadSpinner = this.CreateView<Spinner>(null);
			listView = this.CreateView<ListView>(view =>
			{
			});
			noDataLabel = this.CreateView<Label>((Label view) =>
			{
				view.Font = BrandFont.ProximaNovaBold(18f);
				view.TextColour = Colour.White.WithAlpha(0.75);
				view.Text = this.NoDataText;
				view.HorizontalGravity = HorizontalGravity.Center;
				view.VerticalGravity = VerticalGravity.Middle;
				view.IsHidden = true;
			});
		}

		/// <summary>
		/// Both data views start hidden while the spinner runs. Loading begins only after one
		/// animation duration, so it starts once the screen's transition has had time to finish.
		/// </summary>
		public override void PostViewDidLoadShared()
		{
			base.PostViewDidLoadShared();
			listView.IsHidden = true;
			noDataLabel.IsHidden = true;
			loadSpinner.Start();
			Async.DoAfter(Constants.ViewControllerAnimationDuration, BindDataExec);
		}

		private void BindDataExec()
		{
			this.BindData();
		}

		/// <summary>
		/// Being async, the exception is stored in the returned task and rethrown at the await in
		/// BindData.
		/// </summary>
		protected virtual async Task<List<T>> LoadData()
		{
			throw new InvalidOperationException("Subclasses must override this method (and not call this base method).");
		}

		/// <summary>
		/// Can be called again to reload. The first call attaches this controller as the list's
		/// binder, and later calls tell the list its data changed. The label is hidden during the
		/// reload, but the list keeps its visibility until the new data arrives.
		/// </summary>
		protected virtual async Task<List<T>> BindData()
		{
			noDataLabel.IsHidden = true;
			loadSpinner.Start();
			Data = await this.LoadData();
			loadSpinner.Stop();
			if (ListView.Binder == null)
			{
				listView.Binder = this;
			}
			else
			{
				listView.NotifyDataChanged();
			}
			// For example, 3 items give (true, false) and show the list, an empty list gives
			// (true, true) and shows the label, and null gives (false, true) and hides both.
			this.SetDataViewVisibility(Data != null, Data == null || Data.Count == 0);
			return Data;
		}

		protected virtual string GetTitleForSection(int section)
		{
			return "";
		}

		/// <summary>
		/// searchController is null whenever search is not presented, so typing then is ignored.
		/// </summary>
		private void OnSearchFieldTextChanged(object sender, TextChangedEventArgs e)
		{
			searchController?.Search(e.Text);
		}

		private void OnSearchCancelButtonActioned(object sender, System.EventArgs e)
		{
			this.DismissSearch(null);
		}

		/// <summary>
		/// One section by default. With more sections, GetRowCount and GetTitleForSection need
		/// overriding too.
		/// </summary>
		public virtual int GetSectionCount()
		{
			return 1;
		}

		/// <summary>
		/// A height of 0 means no section headers are shown by default.
		/// </summary>
		public virtual int GetSectionHeaderHeight(int section)
		{
			return 0;
		}

		public virtual IListViewSectionHeader CreateSectionHeader(Type sectionHeaderType)
		{
			return this.CreateView<ListViewSectionHeader>(null);
		}

		/// <summary>
		/// The header text comes from GetTitleForSection, which is empty unless a subclass
		/// overrides it.
		/// </summary>
		public virtual void BindSectionHeader(int section, IListViewSectionHeader sectionHeader)
		{
			sectionHeader.TextLabel.Text = this.GetTitleForSection(section);
		}

		/// <summary>
		/// Every section reports the full item count unless overridden.
		/// </summary>
		public virtual int GetRowCount(int section)
		{
			return Data.Count;
		}

		public virtual int GetRowHeight(RowPath rowPath)
		{
			return 49;
		}

		public virtual IListViewRow CreateRow(Type rowType)
		{
			return this.CreateView<ListViewRow>(null);
		}

		/// <summary>
		/// Selecting a row does nothing unless a subclass overrides this.
		/// </summary>
		public virtual void OnRowActioned(RowPath rowPath)
		{
		}
	}
}
