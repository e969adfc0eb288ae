/*
 * A single string key and string value pair, tagged VisibleTo Player and Admin.
 */
using Newtonsoft.Json;

namespace tordaVel.API.Models
{
    public class SystemSetting : Model
    {
        [JsonProperty("key"), VisibleTo(AppType.Player | AppType.Admin)]
        public string Key { get; set; }
        
        
        [JsonProperty("value"), VisibleTo(AppType.Player | AppType.Admin)]
        public string Value { get; set; }
    }
}
