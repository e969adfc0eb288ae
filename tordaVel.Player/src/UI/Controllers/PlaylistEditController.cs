/*
 * Window controller holding a dynamic playlist under edit; Finalise saves it through MediaLibrary
 * and hands back the save task.
 */
using System.Threading.Tasks;
using WelbeBex.Graphics;
using WelbeBex.Xplat.UI;

using tordaVel.Player.Models;
using tordaVel.Player.UI.Views;

namespace tordaVel.Player.UI.Controllers
{
    public class PlaylistEditController : WindowController {

        public DynamicPlaylist Playlist {
            get;
            private set;
        }

        /// <summary>
        /// The task is returned unawaited, so save errors surface only when the caller awaits it.
        /// </summary>
        public Task Finalise() {
            return MediaLibrary.SavePlaylistAsync(Playlist);
        }

    }
}
