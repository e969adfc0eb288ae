/*
 * Holds one report from a player device: its UDID, device and server timestamps, a playing flag, a
 * media ID, and MAC, internal and external addresses. Every property is tagged for Player.
 */
using Newtonsoft.Json;
using System;

namespace tordaVel.API.Models
{
    public class DevicePing : Model
    {
        [JsonProperty("udid"), VisibleTo(AppType.Player)]
        public string UDID { get; set; }

        /// <summary>
        /// Both timestamps are DateTimeOffset, so each keeps its own UTC offset.
        /// </summary>
        [JsonProperty("deviceTimestamp"), VisibleTo(AppType.Player)]
        public DateTimeOffset DeviceTimestamp { get; set; }

        [JsonProperty("serverTimestamp"), VisibleTo(AppType.Player)]
        public DateTimeOffset ServerTimestamp { get; set; }

        [JsonProperty("playing"), VisibleTo(AppType.Player)]
        public bool Playing { get; set; }

        [JsonProperty("mediaID"), VisibleTo(AppType.Player)]
        public string MediaID { get; set; }

        [JsonProperty("macAddress"), VisibleTo(AppType.Player)]
        public string MACAddress { get; set; }

        [JsonProperty("internalIP"), VisibleTo(AppType.Player)]
        public string InternalIP { get; set; }

        [JsonProperty("externalIP"), VisibleTo(AppType.Player)]
        public string ExternalIP { get; set; }
    }
}
