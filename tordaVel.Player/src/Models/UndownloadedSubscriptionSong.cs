/*
 * A subscription song not yet downloaded; PlayAllPlaylist skips these.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace tordaVel.Player.Models
{
    public class UndownloadedSubscriptionSong : BaseSubscriptionSong, IUndownloadedSubscriptionAudioMediaItem
    {
    }
}
