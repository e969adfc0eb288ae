/*
 * Records one player event with its type, timestamp, client, user, device UDID and a string
 * payload. Only Data is tagged for Admin as well as Player.
 */
using Newtonsoft.Json;
using System;

namespace tordaVel.API.Models
{
    public class TrackedEvent : Model
    {
        /// <summary>
        /// Unknown is 0, so an event deserialized without a type field keeps the enum default
        /// Unknown.
        /// </summary>
        public enum EventType
        {
            Unknown = 0,
            MediaPlayed = 1,
            SongFavourited = 2,
            SongBlocked = 3,
            SongPlaybackFailed = 4
        }

        [JsonProperty("type"), VisibleTo(AppType.Player)]
        public EventType Type { get; set; }
        
        
        [JsonProperty("timestamp"), VisibleTo(AppType.Player)]
        public DateTimeOffset Timestamp { get; set; }
        
        
        [JsonProperty("clientID"), VisibleTo(AppType.Player)]
        public int ClientID { get; set; }
        
        
        [JsonProperty("userID"), VisibleTo(AppType.Player)]
        public int UserID { get; set; }
        
        
        [JsonProperty("udid"), VisibleTo(AppType.Player)]
        public string UDID { get; set; }
        
        
        [JsonProperty("data"), VisibleTo(AppType.Player | AppType.Admin)]
        public string Data { get; set; }
    }
}
