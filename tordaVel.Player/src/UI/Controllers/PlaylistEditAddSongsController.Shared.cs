/*
 * Stacks the given buttons vertically in a grid, giving each button a row of its own.
 */
using System.Windows.Controls;
using tordaVel.Player.UI.Views;
using WelbeBex.Xplat.UI;
using WelbeBex.Xplat.UI.WPF;

namespace tordaVel.Player.UI.Controllers
{
    public partial class PlaylistEditAddSongsController
    {
        /// <summary>
        /// The buttons one under another.
        /// </summary>
        IView CreateListHeaderAccessoryView(params ListHeaderButton[] buttons)
        {
            return this.CreateView<XContainerView>(view =>
            {
                var height = 0;
                foreach (var button in buttons)
                {
                    view.RowDefinitions.Add(new RowDefinition { Height = new System.Windows.GridLength(button.Height) });
                    // The child count before the button is added is the index of the row just
                    // created. Two buttons of height 44 go into rows 0 and 1, and the view's
                    // height becomes 88.
                    Grid.SetRow(button, view.Children.Count);
                    view.Children.Add(button);
                    height += button.Height;
                }
                view.Height = height;
            });
        }
    }
}
