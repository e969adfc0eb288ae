/*
 * Models a reboot request with an int ID, a request time and an optional not-before time, all
 * tagged for Player. It also holds a device UDID and a nullable acknowledgement time that carry no
 * VisibleTo tag.
 */
using System;
using Newtonsoft.Json;

namespace tordaVel.API.Models
{
    public class DeviceRebootRequest : Model
    {
        [JsonProperty("id"), VisibleTo(AppType.Player)]
        public int ID { get; set; }

        [JsonProperty("requestTimestamp"), VisibleTo(AppType.Player)]
        public DateTimeOffset RequestTimestamp { get; set; }
        
        [JsonProperty("deviceUDID")]
        public string DeviceUDID { get; set; }

        [JsonProperty("acknowledgementTimestamp")]
        public DateTimeOffset? AcknowledgementTimestamp { get; set; }

        [JsonProperty("notBeforeTimestamp"), VisibleTo(AppType.Player)]
        public DateTimeOffset? NotBeforeTimestamp { get; set; }
    }
}
