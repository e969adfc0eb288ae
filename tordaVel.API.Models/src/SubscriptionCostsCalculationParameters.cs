/*
 * Carries the inputs for a cost quote: an optional plan ID, a license count and the IDs of the
 * chosen background license fees, all tagged VisibleTo the public website only.
 */
using Newtonsoft.Json;

namespace tordaVel.API.Models
{
    public class SubscriptionCostsCalculationParameters : Model
    {
        [JsonProperty("subscriptionPlanID"), VisibleTo(AppType.PublicWebsite)]
        public int? SubscriptionPlanID { get; set; }
        
        
        [JsonProperty("licenseCount"), VisibleTo(AppType.PublicWebsite)]
        public int LicenseCount { get; set; }


        [JsonProperty("backgroundLicenseFeeIDs"), VisibleTo(AppType.PublicWebsite)]
        public int[] BackgroundLicenseFeeIDs { get; set; }
    }
}
