/*
 * Holds a competition entry tagged only for Jukebox: an int ID, an active flag, button label and
 * description text, and a URL, each mapped to a camelCase JSON key.
 */
using Newtonsoft.Json;

namespace tordaVel.API.Models
{
    public class ConnectCompetition : Model
    {
        [JsonProperty("id"), VisibleTo(AppType.Jukebox)]
        public int ID { get; set; }

        [JsonProperty("isActive"), VisibleTo(AppType.Jukebox)]
        public bool IsActive { get; set; }

        [JsonProperty("appButtonLabel"), VisibleTo(AppType.Jukebox)]
        public string AppButtonLabel { get; set; }

        [JsonProperty("appDescription"), VisibleTo(AppType.Jukebox)]
        public string AppDescription { get; set; }

        [JsonProperty("url"), VisibleTo(AppType.Jukebox)]
        public string URL { get; set; }
    }
}
