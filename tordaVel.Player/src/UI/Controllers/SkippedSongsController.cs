/*
 * A playlist detail screen built on SkippedPlaylist.Instance, changing nothing else.
 */
using tordaVel.Player.Models;

namespace tordaVel.Player.UI.Controllers
{
    public class SkippedSongsController : PlaylistDetailController
    {
        public SkippedSongsController() : base(SkippedPlaylist.Instance) { }
    }
}
