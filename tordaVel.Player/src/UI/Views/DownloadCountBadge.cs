/*
 * A small pink label sized 30 by 20 through its native view, with white bold 14-point text centred
 * both ways.
 */
using System.Windows.Controls;
using WelbeBex.Xplat.UI;
using WelbeBex.Xplat.UI.WPF;

namespace tordaVel.Player.UI.Views
{
	public class DownloadCountBadge : XLabel
	{
		private void ConfigureDefaultsNative()
		{
			this.AsNative<XLabel>(view => {
				view.Width = 30;
				view.Height = 20;
			});
		}

		public override void ConfigureDefaults()
		{
			base.ConfigureDefaults();

			BackgroundColour = BrandColour.Pink;

			TextColour = Colour.White;
			Font = BrandFont.ProximaNovaBold(14f);

			HorizontalGravity = HorizontalGravity.Center;
			VerticalGravity = VerticalGravity.Middle;

			ConfigureDefaultsNative();
		}
	}
}
