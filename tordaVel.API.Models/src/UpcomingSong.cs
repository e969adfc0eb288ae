/*
 * Describes a song queued on a player, with its playlist name and order, a timestamp and an
 * optional jukebox request ID. ID, PlaylistOrder and Timestamp have JSON names but no VisibleTo
 * attribute, while SongID, PlaylistName and JukeboxSongRequestID are tagged for Player and
 * Jukebox.
 */
using Newtonsoft.Json;
using System;

namespace tordaVel.API.Models
{
    public class UpcomingSong : Model
    {
        [JsonProperty("id")]
        public string ID { get; set; }


        [JsonProperty("udid"), VisibleTo(AppType.Player)]
        public string UDID { get; set; }


        [JsonProperty("songID"), VisibleTo(AppType.Player | AppType.Jukebox)]
        public string SongID { get; set; }
        
        
        [JsonProperty("playlistName"), VisibleTo(AppType.Player | AppType.Jukebox)]
        public string PlaylistName { get; set; }
        
        [JsonProperty("playlistOrder")]
        public int PlaylistOrder { get; set; }
        
        
        [JsonProperty("timestamp")]
        public DateTimeOffset Timestamp { get; set; }


        [JsonProperty("jukeboxSongRequestID"), VisibleTo(AppType.Player | AppType.Jukebox)]
        public int? JukeboxSongRequestID { get; set; }
    }
}
