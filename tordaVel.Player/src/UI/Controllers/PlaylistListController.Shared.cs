/*
 * Pushes the add-songs screen, animated, for the playlist passed in, onto this screen's navigation
 * stack.
 */
using tordaVel.Player.Models;

namespace tordaVel.Player.UI.Controllers
{
    public partial class PlaylistListController
    {
        void PresentAddSongsController(DynamicPlaylist playlist)
        {
            NavigationController.PushViewController(new PlaylistEditAddSongsController { Playlist = playlist }, true);
        }
    }
}
