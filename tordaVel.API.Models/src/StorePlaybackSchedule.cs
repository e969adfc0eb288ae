/*
 * Pairs a store id with that store's ActiveSchedule; both are written only for Admin.
 */
using Newtonsoft.Json;

namespace tordaVel.API.Models
{
    public class StorePlaybackSchedule : Model
    {
        #region Properties

        [JsonProperty("storeID"), VisibleTo(AppType.Admin)]
        public int StoreID { get; set; }

        [JsonProperty("playbackSchedule"), VisibleTo(AppType.Admin)]
        public ActiveSchedule PlaybackSchedule { get; set; }

        #endregion
    }
}
