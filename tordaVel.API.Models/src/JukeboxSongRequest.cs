/*
 * Records a song request tagged for Player: a device UDID, a song ID, a numeric user ID and a
 * timestamp. Unlike Client or DevicePing, it does not derive from Model.
 */
using Newtonsoft.Json;
using System;

namespace tordaVel.API.Models
{
    public class JukeboxSongRequest
    {
        [JsonProperty("id"), VisibleTo(AppType.Player)]
        public int ID { get; set; }

        [JsonProperty("udid"), VisibleTo(AppType.Player)]
        public string UDID { get; set; }

        [JsonProperty("songID"), VisibleTo(AppType.Player)]
        public string SongID { get; set; }

        [JsonProperty("userID"), VisibleTo(AppType.Player)]
        public int UserID { get; set; }

        [JsonProperty("timestamp"), VisibleTo(AppType.Player)]
        public DateTimeOffset Timestamp { get; set; }
    }
}
