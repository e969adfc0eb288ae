/*
 * Describes a purchasable plan with a name, a description, a monthly price as Money and a maximum
 * channel count. ID and Name are tagged for Player, PublicWebsite and Admin, while the
 * description, price and channel limit leave out Player.
 */
using Newtonsoft.Json;

namespace tordaVel.API.Models
{
    public class SubscriptionPlan : Model
    {
        [JsonProperty("id"), VisibleTo(AppType.Player | AppType.PublicWebsite | AppType.Admin)]
        public int ID { get; set; }


        [JsonProperty("name"), VisibleTo(AppType.Player | AppType.PublicWebsite | AppType.Admin)]
        public string Name { get; set; }
        
        
        [JsonProperty("description"), VisibleTo(AppType.PublicWebsite | AppType.Admin)]
        public string Description { get; set; }


        [JsonProperty("monthlyPrice"), VisibleTo(AppType.PublicWebsite | AppType.Admin)]
        public Money MonthlyPrice { get; set; }


        [JsonProperty("maxChannels"), VisibleTo(AppType.PublicWebsite | AppType.Admin)]
        public int MaxChannels { get; set; }
    }
}
