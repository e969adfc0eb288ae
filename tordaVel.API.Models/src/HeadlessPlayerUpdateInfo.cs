/*
 * Extends PlayerUpdateInfo with an MD5 digest string tagged for Player.
 */
using Newtonsoft.Json;

namespace tordaVel.API.Models
{
    public class HeadlessPlayerUpdateInfo : PlayerUpdateInfo
    {
        [JsonProperty("md5Digest"), VisibleTo(AppType.Player)]
        public string MD5Digest { get; set; }
    }
}
