/*
 * Extends PlayerUpdateInfo with an IsMandatory flag tagged for Player, which reads as false when
 * unset.
 */
using Newtonsoft.Json;

namespace tordaVel.API.Models
{
    public class iOSPlayerUpdateInfo : PlayerUpdateInfo
    {
        [JsonProperty("isMandatory"), VisibleTo(AppType.Player)]
        public bool IsMandatory { get; set; }
    }
}
