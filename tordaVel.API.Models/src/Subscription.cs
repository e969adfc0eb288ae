/*
 * Holds one client's subscription: the owning client, an optional plan, a start date and a renewal
 * day, with JSON names set by JsonProperty. Each property carries a VisibleTo set of AppType
 * flags; DateStart and RenewalDay are tagged for Admin only, and the rest for Player and Admin.
 */
using Newtonsoft.Json;
using System;

namespace tordaVel.API.Models
{
    public class Subscription : Model
    {
        /// <summary>
        /// Each constant equals the JSON name of the navigation property of the same name.
        /// </summary>
        public static class Relationships
        {
            public const string Client = "client";
            public const string SubscriptionPlan = "subscriptionPlan";
        }
        
        [JsonProperty("id"), VisibleTo(AppType.Player | AppType.Admin)]
        public int ID { get; set; }
        
        
        [JsonProperty("clientID"), VisibleTo(AppType.Player | AppType.Admin)]
        public int ClientID { get; set; }
        
        
        [JsonProperty("client"), VisibleTo(AppType.Player | AppType.Admin)]
        public Client? Client { get; set; }


        [JsonProperty("dateStart"), VisibleTo(AppType.Admin)]
        public DateTimeOffset DateStart { get; set; }


        [JsonProperty("renewalDay"), VisibleTo(AppType.Admin)]
        public int RenewalDay { get; set; }


        [JsonProperty("subscriptionPlanID"), VisibleTo(AppType.Player | AppType.Admin)]
        public int? SubscriptionPlanID { get; set; }


        [JsonProperty("subscriptionPlan"), VisibleTo(AppType.Player | AppType.Admin)]
        public SubscriptionPlan? SubscriptionPlan { get; set; }

    }
}
