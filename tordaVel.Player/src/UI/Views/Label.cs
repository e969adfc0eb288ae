/*
 * The default label for these views: regular 14-point brand font in the dark text colour, set
 * after the base defaults.
 */
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using WelbeBex.Xplat.UI;
using WelbeBex.Xplat.UI.WPF;

namespace tordaVel.Player.UI.Views
{
	public class Label : XLabel
	{
		public override void ConfigureDefaults()
		{
			base.ConfigureDefaults();

			Font = BrandFont.ProximaNovaRegular(14f);
			TextColour = BrandColour.DarkText;
		}
	}
}
