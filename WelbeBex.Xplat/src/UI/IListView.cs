using System.Collections.Generic;

namespace WelbeBex.Xplat.UI
{
	public interface IListView : IView
	{
		/// <summary>
		/// Call NotifyDataChanged after the Binder's data changes so the scroll area and rows are
		/// recalculated.
		/// </summary>
		IListViewBinder Binder { get; set; }

		bool HideRowSeparators { get; set; }
		Colour RowSeparatorColour { get; set; }

		List<IListViewRow> VisibleRows { get; }

		IView HeaderView { get; set; }

		IView FooterView { get; set; }

		/// <summary>
		/// Used to tell the control that the data it's showing has changed, so it
		/// can recalculate its scroll area and rows to be loaded (if needed).
		/// </summary>
		void NotifyDataChanged();

		IListViewRow GetRowAtPath(RowPath rowPath);
	}
}
