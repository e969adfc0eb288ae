/*
 * Store record whose fields are split by audience. Identity, client, public name, coordinates and
 * address are marked Any. Time zone, access code and playback schedule go to Player as well as
 * Admin, and JukeboxEnabled also reaches Jukebox. Internal name, custom code, coordinate
 * verification, size, phone and email are Admin only.
 */
using Newtonsoft.Json;
using System;
using System.Linq;

namespace tordaVel.API.Models
{
    public class Store : Model
    {
        #region Properties

        /// <summary>
        /// AppType.Any passes the HasFlag check for every app type whose bits all lie inside Any.
        /// </summary>
        [JsonProperty("id"), VisibleTo(AppType.Any)]
        public int ID { get; set; }

        [JsonProperty("clientID"), VisibleTo(AppType.Any)]
        public int ClientID { get; set; }

        /// <summary>
        /// The nested Client's own properties are filtered by their own VisibleTo attributes, not
        /// by this one.
        /// </summary>
        [JsonProperty("client"), VisibleTo(AppType.Any)]
        public Client Client { get; set; }


        [JsonProperty("publicName"), VisibleTo(AppType.Any)]
        public String PublicName { get; set; }

        [JsonProperty("internalName"), VisibleTo(AppType.Admin)]
        public String InternalName { get; set; }

        [JsonProperty("customCode"), VisibleTo(AppType.Admin)]
        public String CustomCode { get; set; }


        /// <summary>
        /// Latitude and Longitude are plain doubles, so missing coordinates read as 0.
        /// </summary>
        [JsonProperty("latitude"), VisibleTo(AppType.Any)]
        public double Latitude { get; set; }

        [JsonProperty("longitude"), VisibleTo(AppType.Any)]
        public double Longitude { get; set; }

        [JsonProperty("latitudeLongitudeVerified"), VisibleTo(AppType.Admin)]
        public bool LatitudeLongitudeVerified { get; set; }


        [JsonProperty("iso2CountryCode"), VisibleTo(AppType.Any)]
        public String ISO2CountryCode { get; set; }

        [JsonProperty("state"), VisibleTo(AppType.Any)]
        public String State { get; set; }

        [JsonProperty("postcode"), VisibleTo(AppType.Any)]
        public String Postcode { get; set; }

        [JsonProperty("suburb"), VisibleTo(AppType.Any)]
        public String Suburb { get; set; }

        [JsonProperty("streetAddress1"), VisibleTo(AppType.Any)]
        public String StreetAddress1 { get; set; }

        [JsonProperty("streetAddress2"), VisibleTo(AppType.Any)]
        public String StreetAddress2 { get; set; }


        [JsonProperty("timeZone"), VisibleTo(AppType.Player | AppType.Admin)]
        public String TimeZone { get; set; }


        [JsonProperty("jukeboxEnabled"), VisibleTo(AppType.Player | AppType.Jukebox | AppType.Admin)]
        public bool JukeboxEnabled { get; set; }

        [JsonProperty("headlessAccessCode"), VisibleTo(AppType.Player | AppType.Admin)]
        public String HeadlessAccessCode { get; set; }

        [JsonProperty("playbackSchedule"), VisibleTo(AppType.Player | AppType.Admin)]
        public ActiveSchedule PlaybackSchedule { get; set; }


        /// <summary>
        /// Nullable, so an unknown size stays null rather than 0.
        /// </summary>
        [JsonProperty("storeSize"), VisibleTo(AppType.Admin)]
        public double? StoreSize { get; set; }


        [JsonProperty("phone"), VisibleTo(AppType.Admin)]
        public String Phone { get; set; }

        [JsonProperty("email"), VisibleTo(AppType.Admin)]
        public String Email { get; set; }

        #endregion

        #region Relationship Keys
        /// <summary>
        /// Relationship key strings. The second one is a dotted path through the client.
        /// </summary>
        public static class Relationships
        {
            public const String Client = "client";
            public const String ClientBrandCategory = "client.brandCategory";
        }
        #endregion
    }
}
