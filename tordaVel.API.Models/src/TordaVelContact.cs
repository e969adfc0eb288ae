/*
 * Contact record with id, names, company, email, phone and an optional archetype, written for both
 * PublicWebsite and Admin.
 */
using Newtonsoft.Json;

namespace tordaVel.API.Models
{
    public class TordaVelContact : Model
    {
        #region Properties

        [JsonProperty("id"), VisibleTo(AppType.PublicWebsite | AppType.Admin)]
        public string ID { get; set; }


        [JsonProperty("firstName"), VisibleTo(AppType.PublicWebsite | AppType.Admin)]
        public string FirstName { get; set; }

        [JsonProperty("lastName"), VisibleTo(AppType.PublicWebsite | AppType.Admin)]
        public string LastName { get; set; }


        [JsonProperty("companyName"), VisibleTo(AppType.PublicWebsite | AppType.Admin)]
        public string CompanyName { get; set; }


        [JsonProperty("emailAddress"), VisibleTo(AppType.PublicWebsite | AppType.Admin)]
        public string EmailAddress { get; set; }

        [JsonProperty("phone"), VisibleTo(AppType.PublicWebsite | AppType.Admin)]
        public string Phone { get; set; }


        /// <summary>
        /// Nullable, so an omitted key or a JSON null leaves it unset rather than at the enum's
        /// default.
        /// </summary>
        [JsonProperty("archetype"), VisibleTo(AppType.PublicWebsite | AppType.Admin)]
        public Archetype? Archetype { get; set; }

        #endregion
    }
}
