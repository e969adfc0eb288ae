/*
 * Represents a user who belongs to a client and implements IAPIUser. The owning client is held
 * both as ClientID and as an embedded Client object, and the nested Relationships class names that
 * object by its JSON key. Contact and name fields are tagged for Player and Admin.
 */
using Newtonsoft.Json;

namespace tordaVel.API.Models
{
    public class ClientUser : Model, IAPIUser
    {
        [JsonProperty("id"), VisibleTo(AppType.Player | AppType.Admin)]
        public int ID { get; set; }

        [JsonProperty("clientID"), VisibleTo(AppType.Player | AppType.Admin)]
        public int ClientID { get; set; }

        [JsonProperty("client"), VisibleTo(AppType.Player | AppType.Admin)]
        public Client Client { get; set; }

        /// <summary>
        /// Username is tagged for Admin only, while AppUsername also lists Player.
        /// </summary>
        [JsonProperty("username"), VisibleTo(AppType.Admin)]
        public string Username { get; set; }

        [JsonProperty("appUsername"), VisibleTo(AppType.Player | AppType.Admin)]
        public string AppUsername { get; set; }

        [JsonProperty("givenName"), VisibleTo(AppType.Player | AppType.Admin)]
        public string GivenName { get; set; }

        [JsonProperty("familyName"), VisibleTo(AppType.Player | AppType.Admin)]
        public string FamilyName { get; set; }

        [JsonProperty("emailAddress"), VisibleTo(AppType.Player | AppType.Admin)]
        public string EmailAddress { get; set; }

        [JsonProperty("phone"), VisibleTo(AppType.Player | AppType.Admin)]
        public string Phone { get; set; }

        [JsonProperty("subscriptionRegionID"), VisibleTo(AppType.Admin)]
        public int SubscriptionRegionID { get; set; }

        /// <summary>
        /// Unlike every other property here, this one has neither JsonProperty nor VisibleTo.
        /// </summary>
        public bool IsSuperAdminImpersonation { get; set; }

        public static class Relationships
        {
            /// <summary>
            /// The value "client" matches the JsonProperty name on the Client property above.
            /// </summary>
            public const string Client = "client";
        }
    }
}
