/*
 * A list view styled by the app resource ScrollViewerContainerStyle, with row separators shown in
 * a fixed RGB colour.
 */
using System.Windows;
using WelbeBex.Xplat.UI;
using WelbeBex.Xplat.UI.WPF;

namespace tordaVel.Player.UI.Views
{
	public class ListView : XListView
	{
		public ListView()
		{
			Style = FindResource("ScrollViewerContainerStyle") as Style;
		}

		public override void ConfigureDefaults()
		{
			base.ConfigureDefaults();

			HideRowSeparators = false;
			RowSeparatorColour = Colour.FromRGB(92, 214, 255);
		}
	}
}
