/*
 * Playlist detail view fixed at construction to the shared FavouritesPlaylist instance.
 */
using tordaVel.Player.Models;

namespace tordaVel.Player.UI.Controllers
{
    public class FavouriteSongsController : PlaylistDetailController {
        public FavouriteSongsController() : base(FavouritesPlaylist.Instance) { }
    }
}
