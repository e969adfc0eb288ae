/*
 * Reply to a sign-up, reporting whether it was processed, along with the reward text, payment
 * transaction, client and client user. Every property is written only for PublicWebsite. The class
 * does not derive from Model, so the Extra rule does not apply to it.
 */
using Newtonsoft.Json;

namespace tordaVel.API.Models
{
    public class SignUpResult
    {
        #region Properties

        [JsonProperty("wasSuccessfullyProcessed"), VisibleTo(AppType.PublicWebsite)]
        public bool WasSuccessfullyProcessed { get; set; }

        [JsonProperty("rewardDescription"), VisibleTo(AppType.PublicWebsite)]
        public string RewardDescription { get; set; }


        [JsonProperty("paymentTransaction"), VisibleTo(AppType.PublicWebsite)]
        public PaymentTransaction PaymentTransaction { get; set; }


        [JsonProperty("client"), VisibleTo(AppType.PublicWebsite)]
        public Client Client { get; set; }

        [JsonProperty("clientUser"), VisibleTo(AppType.PublicWebsite)]
        public ClientUser ClientUser { get; set; }

        #endregion
    }
}
