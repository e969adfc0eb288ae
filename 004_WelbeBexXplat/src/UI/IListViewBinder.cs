using System;

namespace WelbeBex.Xplat.UI
{
	public interface IListViewBinder
	{
		int GetRowCount(int section);

		IListViewRow CreateRow(Type rowType);

		void BindRow(RowPath rowPath, IListViewRow row);
	}
}
