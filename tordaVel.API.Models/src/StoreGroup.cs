/*
 * Named group of stores under one client, with id, client id and name, all written only for Admin.
 */
using Newtonsoft.Json;
using System;

namespace tordaVel.API.Models
{
    public class StoreGroup : Model
    {
        #region Properties

        [JsonProperty("id"), VisibleTo(AppType.Admin)]
        public int ID { get; set; }

        [JsonProperty("clientID"), VisibleTo(AppType.Admin)]
        public int ClientID { get; set; }

        [JsonProperty("name"), VisibleTo(AppType.Admin)]
        public String Name { get; set; }

        #endregion
    }
}
