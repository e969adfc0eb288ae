/*
 * The app's progress bar; it adds nothing to the shared base one.
 */
using System.Windows;
using System.Windows.Controls;
using WelbeBex.Xplat.UI;
using WelbeBex.Xplat.UI.WPF;

namespace tordaVel.Player.UI.Views
{
	public class ProgressBar : XProgressBar
	{
		public ProgressBar()
		{
		}
	}
}
