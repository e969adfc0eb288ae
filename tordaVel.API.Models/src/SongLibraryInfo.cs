/*
 * Library entry for one song: its id, title, artist, original file name, the playlists listing it,
 * and whether its file is on the server. Every field is written only for Admin and Bundler.
 */
using System;
using Newtonsoft.Json;

namespace tordaVel.API.Models
{
    public class SongLibraryInfo : Model
    {
        #region Properties

        [JsonProperty("id"), VisibleTo(AppType.Admin | AppType.Bundler)]
        public string ID { get; set; }

        [JsonProperty("title"), VisibleTo(AppType.Admin | AppType.Bundler)]
        public String Title { get; set; }

        [JsonProperty("artist"), VisibleTo(AppType.Admin | AppType.Bundler)]
        public String Artist { get; set; }

        [JsonProperty("originalFileName"), VisibleTo(AppType.Admin | AppType.Bundler)]
        public String OriginalFileName { get; set; }


        [JsonProperty("playlists"), VisibleTo(AppType.Admin | AppType.Bundler)]
        public String[] Playlists { get; set; }


        /// <summary>
        /// Not nullable, so a missing key reads as false.
        /// </summary>
        [JsonProperty("isFileOnServer"), VisibleTo(AppType.Admin | AppType.Bundler)]
        public bool IsFileOnServer { get; set; }

        #endregion
    }
}
