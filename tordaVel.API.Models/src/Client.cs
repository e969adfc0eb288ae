/*
 * Holds a client account's settings as a JSON-mapped model. Every property gets a camelCase JSON
 * key through JsonProperty. Most properties also carry a VisibleTo attribute that lists AppType
 * values combined with bitwise OR. Related data appears as nullable numeric keys, and
 * BrandCategory also appears as an embedded object whose JSON key is repeated in the nested
 * Relationships class. The class holds data only and has no logic of its own.
 */
using Newtonsoft.Json;

namespace tordaVel.API.Models
{
    public class Client : Model
    {
        /// <summary>
        /// ID is the only property tagged with AppType.Any rather than an OR of specific app types.
        /// </summary>
        [JsonProperty("id"), VisibleTo(AppType.Any)]
        public int ID { get; set; }

        /// <summary>
        /// Both logo references are nullable int, so a client can have neither, either or both logo
        /// IDs set.
        /// </summary>
        [JsonProperty("lightBackgroundLogoID"), VisibleTo(AppType.Admin)]
        public int? LightBackgroundLogoID { get; set; }

        [JsonProperty("darkBackgroundLogoID"), VisibleTo(AppType.Admin)]
        public int? DarkBackgroundLogoID { get; set; }

        [JsonProperty("internalName"), VisibleTo(AppType.Player | AppType.Admin)]
        public string InternalName { get; set; }

        [JsonProperty("brandName"), VisibleTo(AppType.Player | AppType.Jukebox | AppType.Admin)]
        public string BrandName { get; set; }

        [JsonProperty("type"), VisibleTo(AppType.Player | AppType.Admin)]
        public ClientType Type { get; set; }

        /// <summary>
        /// MaximumLicenses is a plain int, so it reads as 0 when it is never assigned or the JSON
        /// key is absent.
        /// </summary>
        [JsonProperty("maximumLicenses"), VisibleTo(AppType.Admin)]
        public int MaximumLicenses { get; set; }

        [JsonProperty("isArchivedInAdmin"), VisibleTo(AppType.Admin)]
        public bool IsArchivedInAdmin { get; set; }

        [JsonProperty("maximumUserCredentialsCacheDays"), VisibleTo(AppType.Player | AppType.Admin)]
        public int MaximumUserCredentialsCacheDays { get; set; }

        /// <summary>
        /// BrandCategoryID and the embedded BrandCategory share the same VisibleTo set. Nothing in
        /// this class keeps them in step, so the ID can be filled while the object stays null.
        /// </summary>
        [JsonProperty("brandCategoryID"), VisibleTo(AppType.Jukebox | AppType.Admin)]
        public int? BrandCategoryID { get; set; }

        [JsonProperty("brandCategory"), VisibleTo(AppType.Jukebox | AppType.Admin)]
        public BrandCategory BrandCategory { get; set; }

        [JsonProperty("facebookUsername"), VisibleTo(AppType.Jukebox | AppType.Admin)]
        public string FacebookUsername { get; set; }

        [JsonProperty("isAfterpayEnabled"), VisibleTo(AppType.Jukebox | AppType.Admin)]
        public bool IsAfterpayEnabled { get; set; }

        [JsonProperty("isZipMoneyEnabled"), VisibleTo(AppType.Jukebox | AppType.Admin)]
        public bool IsZipMoneyEnabled { get; set; }

        [JsonProperty("isOpenpayEnabled"), VisibleTo(AppType.Jukebox | AppType.Admin)]
        public bool IsOpenpayEnabled { get; set; }

        [JsonProperty("isOptedOutOfConnectApp"), VisibleTo(AppType.Admin)]
        public bool IsOptedOutOfConnectApp { get; set; }

        /// <summary>
        /// This flag and the three CustomPrice properties are tagged for PublicWebsite alone, with
        /// no Admin entry.
        /// </summary>
        [JsonProperty("managedBackgroundLicenseFees"), VisibleTo(AppType.PublicWebsite)]
        public bool ManagedBackgroundLicenseFees { get; set; }

        [JsonProperty("apraFeeID"), VisibleTo(AppType.PublicWebsite | AppType.Admin)]
        public int? APRAFeeID { get; set; }

        /// <summary>
        /// Custom prices are nullable decimal, so an unset price stays distinct from a price of
        /// zero.
        /// </summary>
        [JsonProperty("apraFeeCustomPrice"), VisibleTo(AppType.PublicWebsite)]
        public decimal? APRAFeeCustomPrice { get; set; }

        /// <summary>
        /// The two billing properties carry JsonProperty but no VisibleTo attribute, so they name
        /// no AppType at all.
        /// </summary>
        [JsonProperty("billingCustomerID")]
        public string BillingCustomerID { get; set; }

        [JsonProperty("billingSecurityCode")]
        public string BillingSecurityCode { get; set; }

        /// <summary>
        /// PPCAFeeID lists Admin only, while the APRA and OneMusic fee IDs also list PublicWebsite.
        /// Its matching custom price below is tagged for PublicWebsite.
        /// </summary>
        [JsonProperty("ppcaFeeID"), VisibleTo(AppType.Admin)]
        public int? PPCAFeeID { get; set; }

        [JsonProperty("ppcaFeeCustomPrice"), VisibleTo(AppType.PublicWebsite)]
        public decimal? PPCAFeeCustomPrice { get; set; }

        [JsonProperty("oneMusicAUFeeID"), VisibleTo(AppType.PublicWebsite | AppType.Admin)]
        public int? OneMusicAUFeeID { get; set; }

        [JsonProperty("oneMusicNZFeeID"), VisibleTo(AppType.PublicWebsite | AppType.Admin)]
        public int? OneMusicNZFeeID { get; set; }

        [JsonProperty("oneMusicNZFeeCustomPrice"), VisibleTo(AppType.PublicWebsite)]
        public decimal? OneMusicNZFeeCustomPrice { get; set; }

        /// <summary>
        /// All four PPCA cafe fields are nullable, so each one can be left unset independently of
        /// the others.
        /// </summary>
        [JsonProperty("ppcaCafeType"), VisibleTo(AppType.PublicWebsite | AppType.Admin)]
        public PPCACafeType? PPCACafeType { get; set; }

        [JsonProperty("ppcaCafeMealPriceType"), VisibleTo(AppType.PublicWebsite | AppType.Admin)]
        public PPCACafeMealPriceType? PPCACafeMealPriceType { get; set; }

        [JsonProperty("ppcaCafeSeatingCapacity"), VisibleTo(AppType.PublicWebsite | AppType.Admin)]
        public int? PPCACafeSeatingCapacity { get; set; }

        [JsonProperty("ppcaCafeOpenDaysPerWeek"), VisibleTo(AppType.PublicWebsite | AppType.Admin)]
        public int? PPCACafeOpenDaysPerWeek { get; set; }

        [JsonProperty("enableWeeklyDeviceActivityEmail"), VisibleTo(AppType.Admin)]
        public bool EnableWeeklyDeviceActivityEmail { get; set; }

        [JsonProperty("affiliateID"), VisibleTo(AppType.PublicWebsite | AppType.Admin)]
        public int? AffiliateID { get; set; }

        [JsonProperty("playlistPrice"), VisibleTo(AppType.Admin)]
        public Money PlaylistPrice { get; set; }

        [JsonProperty("advertisementFrequency"), VisibleTo(AppType.Admin)]
        public int AdvertisementFrequency { get; set; }

        [JsonProperty("nonPlayerLicenseCountAU"), VisibleTo(AppType.Admin)]
        public int? NonPlayerLicenseCountAU { get; set; }

        [JsonProperty("nonPlayerLicenseCountNZ"), VisibleTo(AppType.Admin)]
        public int? NonPlayerLicenseCountNZ { get; set; }

        /// <summary>
        /// The support contact fields are tagged for Player only, not for Admin.
        /// </summary>
        [JsonProperty("supportEmail"), VisibleTo(AppType.Player)]
        public string SupportEmail { get; set; }

        [JsonProperty("supportPhone"), VisibleTo(AppType.Player)]
        public string SupportPhone { get; set; }

        [JsonProperty("archetype"), VisibleTo(AppType.Admin)]
        public Archetype? Archetype { get; set; }

        [JsonProperty("industry"), VisibleTo(AppType.Admin)]
        public Industry? Industry { get; set; }

        [JsonProperty("isSchedulingEnabled"), VisibleTo(AppType.Admin)]
        public bool IsSchedulingEnabled { get; set; }

        /// <summary>
        /// The BrandCategory constant equals the JsonProperty name on the BrandCategory property,
        /// so renaming one needs the other renamed too.
        /// </summary>
        public static class Relationships
        {
            public const string BrandCategory = "brandCategory";
        }
    }
}
