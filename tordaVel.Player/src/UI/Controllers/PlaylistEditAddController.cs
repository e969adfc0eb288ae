/*
 * Base for the add-to-playlist list screens, adding nothing to `ListController<T>`.
 */
using WelbeBex.Xplat.UI;

namespace tordaVel.Player.UI.Controllers
{
    public abstract partial class PlaylistEditAddController<T> : ListController<T>
    {
        protected PlaylistEditAddController()
            : base()
        {
        }
    }
}
