/*
 * Song metadata layered on AudioMedia, with each field's audience set by VisibleTo and narrowing
 * field by field. Artist and Album reach Player, Jukebox, PublicWebsite, Admin and Task; Genres
 * drops PublicWebsite; Year, Track, tempo and the compilation flag go to Player, Admin and Task;
 * RecordCompany goes to Admin and Task; sample start and ISRC go to Admin only. SonosService and
 * Bundler output gets none of these fields.
 */
using System;
using Newtonsoft.Json;

namespace tordaVel.API.Models
{
    public class Song : AudioMedia
    {
        #region Properties

        [JsonProperty("artist"), VisibleTo(AppType.Player | AppType.Jukebox | AppType.PublicWebsite | AppType.Admin | AppType.Task)]
        public string Artist { get; set; }

        [JsonProperty("album"), VisibleTo(AppType.Player | AppType.Jukebox | AppType.PublicWebsite | AppType.Admin | AppType.Task)]
        public string Album { get; set; }


        [JsonProperty("genres"), VisibleTo(AppType.Player | AppType.Jukebox | AppType.Admin | AppType.Task)]
        public string[] Genres { get; set; }

        [JsonProperty("year"), VisibleTo(AppType.Player | AppType.Admin | AppType.Task)]
        public int? Year { get; set; }

        [JsonProperty("track"), VisibleTo(AppType.Player | AppType.Admin | AppType.Task)]
        public int? Track { get; set; }

        [JsonProperty("recordCompany"), VisibleTo(AppType.Admin | AppType.Task)]
        public String RecordCompany { get; set; }


        [JsonProperty("beatsPerMinute"), VisibleTo(AppType.Player | AppType.Admin | AppType.Task)]
        public int? BeatsPerMinute { get; set; }

        [JsonProperty("isPartOfCompilation"), VisibleTo(AppType.Player | AppType.Admin | AppType.Task)]
        public Boolean IsPartOfCompilation { get; set; }


        /// <summary>
        /// A plain float, unlike the nullable integer fields, so an absent value reads as 0.
        /// </summary>
        [JsonProperty("sampleStartTime"), VisibleTo(AppType.Admin)]
        public float SampleStartTime { get; set; }


        [JsonProperty("isrc"), VisibleTo(AppType.Admin)]
        public string ISRC { get; set; }

        #endregion
    }
}
