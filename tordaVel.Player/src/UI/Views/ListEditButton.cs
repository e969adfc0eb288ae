/*
 * A text button with 10-point rounded corners and no border. It is dark grey, turns pink when
 * highlighted, and has white bold 16-point text.
 */
using WelbeBex.Xplat.UI;
using WelbeBex.Xplat.UI.WPF;

namespace tordaVel.Player.UI.Views
{
	public class ListEditButton : XTextButton
	{
		public override void ConfigureDefaults()
		{
			base.ConfigureDefaults();

			CornerRadius = 10f;
			BorderWidth = 0f;
			BackgroundColour = BrandColour.DarkGrey;
			HighlightedBackgroundColour = BrandColour.Pink;

			TextColour = Colour.White;
			Font = BrandFont.ProximaNovaBold(16f);
		}
	}
}
