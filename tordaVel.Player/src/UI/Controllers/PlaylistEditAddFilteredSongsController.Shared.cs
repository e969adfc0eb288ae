/*
 * Keeps the chosen songs by storing the given list itself in Songs.
 */
using System.Collections.Generic;
using tordaVel.Player.Models;

namespace tordaVel.Player.UI.Controllers
{
    public partial class PlaylistEditAddFilteredSongsController
    {
        void PersistData(List<ISong> songs)
        {
            Songs = songs;
        }
    }
}
