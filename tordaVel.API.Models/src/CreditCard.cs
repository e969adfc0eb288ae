/*
 * Carries card details and is marked [Serializable]. Each JSON property is tagged for
 * PublicWebsite only. The class satisfies IPaymentMethod by reporting a fixed type.
 */
using Newtonsoft.Json;
using System;

namespace tordaVel.API.Models
{
    [Serializable]
    public class CreditCard : Model, IPaymentMethod
    {
        [JsonProperty("name"), VisibleTo(AppType.PublicWebsite)]
        public string Name { get; set; }

        [JsonProperty("number"), VisibleTo(AppType.PublicWebsite)]
        public string Number { get; set; }

        [JsonProperty("expiryMonth"), VisibleTo(AppType.PublicWebsite)]
        public int ExpiryMonth { get; set; }

        [JsonProperty("expiryYear"), VisibleTo(AppType.PublicWebsite)]
        public int ExpiryYear { get; set; }

        [JsonProperty("securityCode"), VisibleTo(AppType.PublicWebsite)]
        public string SecurityCode { get; set; }

        /// <summary>
        /// This is an explicit interface implementation, so the member is reachable only through an
        /// IPaymentMethod reference, and it returns CreditCard for every instance.
        /// </summary>
        PaymentMethodType IPaymentMethod.Type => PaymentMethodType.CreditCard;
    }
}
