/*
 * Sign-up request holding the chosen plan and channels, login details, contact and company
 * details, region, fee choices and payment methods. Every property is visible only to
 * PublicWebsite, so the serialiser writes these fields only for that app type; for any other app
 * type, only a non-empty Extra appears. Reading is not filtered, so a deserialiser for any app
 * type fills every field present in the JSON.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace tordaVel.API.Models
{
    public class SignUp : Model
    {
        #region Properties

        [JsonProperty("subscriptionPlanID"), VisibleTo(AppType.PublicWebsite)]
        public int SubscriptionPlanID { get; set; }

        /// <summary>
        /// Stays null when the JSON omits the key, rather than becoming an empty sequence.
        /// </summary>
        [JsonProperty("channelIDs"), VisibleTo(AppType.PublicWebsite)]
        public IEnumerable<int> ChannelIDs { get; set; }

        [JsonProperty("maximumLicenses"), VisibleTo(AppType.PublicWebsite)]
        public int MaximumLicenses { get; set; }


        [JsonProperty("username"), VisibleTo(AppType.PublicWebsite)]
        public string Username { get; set; }

        [JsonProperty("password"), VisibleTo(AppType.PublicWebsite)]
        public string Password { get; set; }


        /// <summary>
        /// A second username and password pair, separate from Username and Password, under their
        /// own JSON keys.
        /// </summary>
        [JsonProperty("appUsername"), VisibleTo(AppType.PublicWebsite)]
        public string AppUsername { get; set; }

        [JsonProperty("appPassword"), VisibleTo(AppType.PublicWebsite)]
        public string AppPassword { get; set; }


        [JsonProperty("givenName"), VisibleTo(AppType.PublicWebsite)]
        public string GivenName { get; set; }

        [JsonProperty("familyName"), VisibleTo(AppType.PublicWebsite)]
        public string FamilyName { get; set; }


        [JsonProperty("companyName"), VisibleTo(AppType.PublicWebsite)]
        public string CompanyName { get; set; }


        [JsonProperty("emailAddress"), VisibleTo(AppType.PublicWebsite)]
        public string EmailAddress { get; set; }

        [JsonProperty("phone"), VisibleTo(AppType.PublicWebsite)]
        public string Phone { get; set; }


        [JsonProperty("subscriptionRegionID"), VisibleTo(AppType.PublicWebsite)]
        public int SubscriptionRegionID { get; set; }

        [JsonProperty("referralCode"), VisibleTo(AppType.PublicWebsite)]
        public string ReferralCode { get; set; }

        [JsonProperty("managedBackgroundLicenseFees"), VisibleTo(AppType.PublicWebsite)]
        public bool ManagedBackgroundLicenseFees { get; set; }

        /// <summary>
        /// Like ChannelIDs, this stays null when the key is absent.
        /// </summary>
        [JsonProperty("backgroundLicenseFeeIDs"), VisibleTo(AppType.PublicWebsite)]
        public IEnumerable<int> BackgroundLicenseFeeIDs { get; set; }


        /// <summary>
        /// The PPCA fields are nullable, so an omitted key or a JSON null leaves them null rather
        /// than at the enum's or int's default.
        /// </summary>
        [JsonProperty("ppcaCafeType"), VisibleTo(AppType.PublicWebsite)]
        public PPCACafeType? PPCACafeType { get; set; }

        [JsonProperty("ppcaCafeMealPriceType"), VisibleTo(AppType.PublicWebsite)]
        public PPCACafeMealPriceType? PPCACafeMealPriceType { get; set; }

        [JsonProperty("ppcaCafeSeatingCapacity"), VisibleTo(AppType.PublicWebsite)]
        public int? PPCACafeSeatingCapacity { get; set; }

        [JsonProperty("ppcaCafeOpenDaysPerWeek"), VisibleTo(AppType.PublicWebsite)]
        public int? PPCACafeOpenDaysPerWeek { get; set; }


        /// <summary>
        /// Each element is declared as IPaymentMethod, so IPaymentMethodConverter reads it in as a
        /// CreditCard.
        /// </summary>
        [JsonProperty("paymentMethods"), VisibleTo(AppType.PublicWebsite)]
        public IEnumerable<IPaymentMethod> PaymentMethods { get; set; }


        /// <summary>
        /// Archetype and Industry are nullable for the same reason as the PPCA fields.
        /// </summary>
        [JsonProperty("archetype"), VisibleTo(AppType.PublicWebsite)]
        public Archetype? Archetype { get; set; }


        [JsonProperty("industry"), VisibleTo(AppType.PublicWebsite)]
        public Industry? Industry { get; set; }

        #endregion
    }
}
