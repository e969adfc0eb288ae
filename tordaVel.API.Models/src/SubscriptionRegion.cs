/*
 * Names a region by display name and ISO alpha-2 code together with a payment gateway code, tagged
 * for PublicWebsite and Admin and marked [Serializable] in addition to its Newtonsoft JSON names.
 */
using Newtonsoft.Json;
using System;

namespace tordaVel.API.Models
{
    [Serializable]
    public class SubscriptionRegion : Model
    {
        [JsonProperty("id"), VisibleTo(AppType.PublicWebsite | AppType.Admin)]
        public int ID { get; set; }


        [JsonProperty("name"), VisibleTo(AppType.PublicWebsite | AppType.Admin)]
        public string Name { get; set; }


        [JsonProperty("isoAlpha2Code"), VisibleTo(AppType.PublicWebsite | AppType.Admin)]
        public string ISOAlpha2Code { get; set; }


        [JsonProperty("paymentGatewayCode"), VisibleTo(AppType.PublicWebsite | AppType.Admin)]
        public string PaymentGatewayCode { get; set; }

    }
}
