/*
 * A view that can be enabled and raises Actioned.
 */
using System;

namespace WelbeBex.Xplat.UI
{
	public interface IButtonView : IView
	{
		bool IsEnabled { get; set; }

		event EventHandler Actioned;
	}
}
