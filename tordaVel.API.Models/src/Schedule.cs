/*
 * Named schedule belonging to a client, with a flag for the default one. Every property is written
 * only for Admin, so any other app type gets an object holding at most the Model's non-empty Extra
 * dictionary.
 */
using Newtonsoft.Json;

namespace tordaVel.API.Models
{
    public class Schedule : Model
    {
        #region Properties

        [JsonProperty("id"), VisibleTo(AppType.Admin)]
        public int ID { get; set; }

        [JsonProperty("clientID"), VisibleTo(AppType.Admin)]
        public int ClientID { get; set; }


        [JsonProperty("name"), VisibleTo(AppType.Admin)]
        public string Name { get; set; }

        [JsonProperty("description"), VisibleTo(AppType.Admin)]
        public string Description { get; set; }

        [JsonProperty("isDefault"), VisibleTo(AppType.Admin)]
        public bool IsDefault { get; set; }

        #endregion
    }
}
