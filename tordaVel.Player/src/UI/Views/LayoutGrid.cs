/*
 * A WPF grid that snaps its rendering to device pixels.
 */
using System.Windows.Controls;

namespace tordaVel.Player.UI.Views
{
	public class LayoutGrid : Grid
	{
		public LayoutGrid()
		{
			SnapsToDevicePixels = true;
		}
	}
}
