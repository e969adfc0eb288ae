/*
 * Pushes the add-songs screen, animated, for this screen's DynamicPlaylist.
 */
namespace tordaVel.Player.UI.Controllers
{
    public partial class PlaylistDetailController
    {
        void PresentAddSongsController()
        {
            NavigationController.PushViewController(new PlaylistEditAddSongsController { Playlist = DynamicPlaylist }, true);
        }
    }
}
