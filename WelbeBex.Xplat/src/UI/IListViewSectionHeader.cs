/*
 * List section header that exposes a text label.
 */
namespace WelbeBex.Xplat.UI
{
	public interface IListViewSectionHeader : IView
	{
		ILabel TextLabel { get; }
	}
}
