/*
 * Pairs a client ID with an ActiveSchedule for playback, and both properties are tagged for Admin
 * only.
 */
using Newtonsoft.Json;

namespace tordaVel.API.Models
{
    public class ClientPlaybackSchedule : Model
    {
        [JsonProperty("clientID"), VisibleTo(AppType.Admin)]
        public int ClientID { get; set; }

        [JsonProperty("playbackSchedule"), VisibleTo(AppType.Admin)]
        public ActiveSchedule PlaybackSchedule { get; set; }
    }
}
