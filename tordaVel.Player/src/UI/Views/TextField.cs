/*
 * A text input with a 2-point keyline border and 7-point rounded corners. It has a white
 * background, bold dark grey text and light grey placeholder text.
 */
using System.Windows.Controls;
using WelbeBex.Xplat.UI;
using WelbeBex.Xplat.UI.WPF;

namespace tordaVel.Player.UI.Views
{
	public class TextField : XTextField
	{
		public override void ConfigureDefaults()
		{
			base.ConfigureDefaults();

			BorderWidth = 2f;
			BorderColour = BrandColour.MediumKeyline;
			CornerRadius = 7f;

			BackgroundColour = Colour.White;

			Font = BrandFont.ProximaNovaBold(17f);
			TextColour = BrandColour.DarkGrey;
			PlaceholderTextColour = BrandColour.LightGrey;
		}
	}
}
