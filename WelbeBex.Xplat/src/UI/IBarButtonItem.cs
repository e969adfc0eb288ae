using System;

namespace WelbeBex.Xplat.UI
{
	/// <summary>
	/// A view representing a button that sits in a platform UI toolbar, which are part of
	/// <see cref="IView"/>s that also manage a navigation stack, tab bar, or split view.
	/// </summary>
	public interface IBarButtonItem : IBarItem
	{
		IView CustomView { get; set; }

		/// <summary>
		/// This is separate from IButtonView.Actioned because a bar item is not an IView.
		/// </summary>
		event EventHandler Actioned;
	}
}
