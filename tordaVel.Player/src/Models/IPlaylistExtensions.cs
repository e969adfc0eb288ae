/*
 * Helpers that find media in a playlist. ContainsItem tries the list's own Contains first and then
 * falls back to FindItem, which scans for an ID match that ignores case. A null playlist, item or
 * ID gives false or null rather than an exception.
 */
using System;
using System.Linq;

namespace tordaVel.Player.Models
{
    public static class IPlaylistExtensions
    {
        public static bool ContainsItem(this IPlaylist playlist, IAudioMedia item)
        {
            if(playlist == null || item == null)
            {
                return false;
            }

            //first attempt quick search
            if (playlist.Items.Contains(item)) return true;

            //second attempt, search by compare ids

            return FindItem(playlist, item.ID) != null;
        }
       
        /// <summary>
        /// Returns the first match in list order, so with duplicate IDs the earlier entry wins.
        /// </summary>
        public static IAudioMedia FindItem(this IPlaylist playlist, string id)
        {
            if(playlist == null || id == null)
            {
                return null;
            }

            foreach(var item in playlist.Items)
            {
                if(item.ID.Equals(id, StringComparison.OrdinalIgnoreCase))
                {
                    return item;
                }
            }

            return null;
        }
    }
}
