/*
 * Server time sent only to the Player app. The value goes out through DateTimeOffsetConverter.
 */
using System;
using Newtonsoft.Json;

namespace tordaVel.API.Models
{
    public class ServerTimestamp : Model
    {
        #region Properties

        [JsonProperty("value"), VisibleTo(AppType.Player)]
        public DateTimeOffset Value { get; set; }

        #endregion
    }
}
