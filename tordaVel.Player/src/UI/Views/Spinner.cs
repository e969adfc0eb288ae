/*
 * A loading spinner coloured brand pink after the base defaults are applied.
 */
using System.Windows;
using MahApps.Metro.Controls;
using WelbeBex.Xplat.UI;
using WelbeBex.Xplat.UI.WPF;

namespace tordaVel.Player.UI.Views
{
	public class Spinner : XSpinner
	{
		public override void ConfigureDefaults()
		{
			base.ConfigureDefaults();

			Colour = BrandColour.Pink;
		}
	}
}
