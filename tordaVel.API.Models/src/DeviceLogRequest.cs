/*
 * Models a log request keyed by a Guid. Player-tagged fields give its request time and the number
 * of days to send. DeviceUDID and the nullable DeliveryTimestamp carry no VisibleTo tag.
 */
using System;
using Newtonsoft.Json;

namespace tordaVel.API.Models
{
    public class DeviceLogRequest : Model
    {
        [JsonProperty("id"), VisibleTo(AppType.Player)]
        public Guid ID { get; set; }

        [JsonProperty("requestTimestamp"), VisibleTo(AppType.Player)]
        public DateTimeOffset RequestTimestamp { get; set; }

        [JsonProperty("deviceUDID")]
        public string DeviceUDID { get; set; }

        [JsonProperty("deliveryTimestamp")]
        public DateTimeOffset? DeliveryTimestamp { get; set; }

        [JsonProperty("daysToSend"), VisibleTo(AppType.Player)]
        public int DaysToSend { get; set; }
    }
}
