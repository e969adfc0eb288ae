/*
 * Data model for one song entry in a playlist, read and written as JSON by the shared serialiser,
 * which writes each property only for the app types named in its VisibleTo attribute.
 */
using System;
using Newtonsoft.Json;

namespace tordaVel.API.Models
{
    public class PlaylistSong : Model
    {
        #region Properties

        [JsonProperty("playlistID"), VisibleTo(AppType.Admin)]
        public int PlaylistID { get; set; }

        [JsonProperty("songID"), VisibleTo(AppType.Admin)]
        public string SongID { get; set; }

        /// <summary>
        /// Only PublicWebsite output includes the nested song. Admin output carries SongID instead,
        /// so an Admin payload names the song without embedding it.
        /// </summary>
        [JsonProperty("song"), VisibleTo(AppType.PublicWebsite)]
        public Song Song { get; set; }

        [JsonProperty("trackNumber"), VisibleTo(AppType.Admin)]
        public int TrackNumber { get; set; }

        [JsonProperty("isSample"), VisibleTo(AppType.Admin)]
        public bool IsSample { get; set; }

        /// <summary>
        /// Written and read under the JSON key statusID, although the property holds the
        /// PlaylistSongStatus value itself.
        /// </summary>
        [JsonProperty("statusID"), VisibleTo(AppType.Admin)]
        public PlaylistSongStatus Status { get; set; }

        [JsonProperty("swappedSongID"), VisibleTo(AppType.Admin)]
        public string SwappedSongID { get; set; }

        [JsonProperty("addedDate"), VisibleTo(AppType.Admin)]
        public DateTimeOffset? AddedDate { get; set; }

        #endregion

        #region Relationship Keys
        /// <summary>
        /// Key strings for related objects. Song here matches the JSON name of the Song property.
        /// </summary>
        public static class Relationships
        {
            public const String Song = "song";
        }
        #endregion
    }
}
