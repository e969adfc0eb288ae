using WelbeBex.Xplat.UI;
using WelbeBex.Xplat.UI.Controls;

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
