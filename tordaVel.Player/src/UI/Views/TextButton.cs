/*
 * A borderless text button with 7-point rounded corners. It is dark grey, turns pink when
 * highlighted, and has white bold 17-point text.
 */
using WelbeBex.Xplat.UI;
using WelbeBex.Xplat.UI.WPF;

namespace tordaVel.Player.UI.Views
{
	public class TextButton : XTextButton
	{
		public override void ConfigureDefaults()
		{
			base.ConfigureDefaults();

			BorderWidth = 0f;
			CornerRadius = 7f;

			BackgroundColour = BrandColour.DarkGrey;
			HighlightedBackgroundColour = BrandColour.Pink;

			Font = BrandFont.ProximaNovaBold(17f);
			TextColour = Colour.White;
		}
	}
}
