using tordaVel.Player.Models;

namespace tordaVel.Player.UI.Controllers
{
    public abstract partial class PlaylistEditAddController<T>
    {
        /// <summary>
        /// The playlist the songs are added to.
        /// </summary>
        public DynamicPlaylist Playlist { get; set; }
    }
}
