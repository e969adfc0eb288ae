/*
 * Links a client, and optionally a store, to a PlayerDevice. It carries both foreign keys and the
 * embedded Client and Store objects. The IDs are tagged for Player and Admin, while the embedded
 * objects are tagged for Admin only.
 */
using Newtonsoft.Json;
using System;

namespace tordaVel.API.Models
{
    public class License : Model
    {
        [JsonProperty("id"), VisibleTo(AppType.Player | AppType.Admin)]
        public int ID { get; set; }

        [JsonProperty("clientID"), VisibleTo(AppType.Player | AppType.Admin)]
        public int ClientID { get; set; }

        [JsonProperty("client"), VisibleTo(AppType.Admin)]
        public Client Client { get; set; }

        [JsonProperty("storeID"), VisibleTo(AppType.Player | AppType.Admin)]
        public int? StoreID { get; set; }

        [JsonProperty("store"), VisibleTo(AppType.Admin)]
        public Store Store { get; set; }

        /// <summary>
        /// Claimed is non-nullable while LastLogin is nullable, so a license can exist with no
        /// recorded login.
        /// </summary>
        [JsonProperty("claimed"), VisibleTo(AppType.Admin)]
        public DateTimeOffset Claimed { get; set; }

        [JsonProperty("lastLogin"), VisibleTo(AppType.Admin)]
        public DateTimeOffset? LastLogin { get; set; }

        [JsonProperty("device"), VisibleTo(AppType.Player | AppType.Admin)]
        public PlayerDevice Device { get; set; }

        [JsonProperty("storeGroupID"), VisibleTo(AppType.Admin)]
        public int? StoreGroupID { get; set; }
    }
}
