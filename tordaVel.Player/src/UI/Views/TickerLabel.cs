/*
 * A label type with no behaviour beyond the shared base label.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using WelbeBex.Xplat.UI;
using WelbeBex.Xplat.UI.WPF;

namespace tordaVel.Player.UI.Views
{
	public class TickerLabel : XLabel
	{
		public TickerLabel()
		{
		}
	}
}
