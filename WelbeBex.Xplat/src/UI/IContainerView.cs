namespace WelbeBex.Xplat.UI
{
	/// <summary>
	/// A view that holds other views.
	/// </summary>
	public interface IContainerView : IView
	{
	}
}
