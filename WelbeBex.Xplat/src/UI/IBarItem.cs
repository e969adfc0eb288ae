namespace WelbeBex.Xplat.UI
{
	/// <summary>
	/// A view representing an item that sits in a platform UI toolbar, which are part of
	/// <see cref="IView"/>s that also manage a navigation stack, tab bar, or split view.
	/// </summary>
	public interface IBarItem
	{
		Image Image { get; set; }
		string Title { get; set; }
		/// <summary>
		/// Nullable, unlike most colours here; null leaves the item without its own tint.
		/// </summary>
		Colour? TintColour { get; set; }
	}
}
