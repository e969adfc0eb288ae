using System;

namespace WelbeBex.Xplat.UI
{
	/// <summary>
	/// The data side of a list view: it gives counts, creates rows by type and binds each row to
	/// its path.
	/// </summary>
	public interface IListViewBinder
	{
		int GetRowCount(int section);

		IListViewRow CreateRow(Type rowType);

		void BindRow(RowPath rowPath, IListViewRow row);

		// A binder of a single section without headers, with rows of one kind, can leave the following out.

		int GetSectionCount() => 1;

		int GetSectionHeaderHeight(int section) => 0;

		/// <summary>
		/// The default ignores the type it is given and creates the standard header view.
		/// </summary>
		IListViewSectionHeader CreateSectionHeader(Type sectionHeaderType) => this.CreateView<IListViewSectionHeader>();

		void BindSectionHeader(int section, IListViewSectionHeader sectionHeader) { }

		int GetRowHeight(RowPath rowPath) => 44;

		Type GetRowType(RowPath rowPath) => typeof(IListViewRow);

		void OnRowActioned(RowPath rowPath) { }
	}

	public static class IListViewBinderExtensions
	{
		/// <summary>
		/// Creates the row of the binder's type for the path, which the list view needs to be a <paramref name="nativeType"/>.
		/// </summary>
		public static IListViewRow CreateRowWithTypeCheck(this IListViewBinder binder, Type nativeType, RowPath rowPath)
		{
			// The check runs right after creation, so a null or wrong-class row fails here and
			// names its path.
			var row = binder.CreateRow(binder.GetRowType(rowPath));
			if (!nativeType.IsInstanceOfType(row))
			{
				throw new InvalidOperationException($"The binder created a {row?.GetType().Name ?? "null"} row for {rowPath}, where a {nativeType.Name} is needed.");
			}
			return row;
		}

		/// <summary>
		/// Creates the binder's header for the section, which the list view needs to be a <paramref name="nativeType"/>.
		/// </summary>
		public static IListViewSectionHeader CreateSectionHeaderWithTypeCheck(this IListViewBinder binder, Type nativeType, int section)
		{
			var header = binder.CreateSectionHeader(nativeType);
			if (!nativeType.IsInstanceOfType(header))
			{
				throw new InvalidOperationException($"The binder created a {header?.GetType().Name ?? "null"} header for section {section}, where a {nativeType.Name} is needed.");
			}
			return header;
		}
	}
}
