/*
 * Quotes a subscription price for a number of licenses: a plan cost per license plus a list of
 * background fees per license. A caller sets the stored values, and five getter-only properties
 * derive totals from them in minor units; Newtonsoft serializes these alongside the stored values.
 * AllBackgroundFeesPerLicense is recomputed on each read by walking BackgroundFeesPerLicense.
 * AllBackgroundFeesTotal, TotalPerLicense and Total build on it and on PlanCostTotal.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace tordaVel.API.Models
{
    public class SubscriptionCosts : Model
    {
        [JsonProperty("licenseCount"), VisibleTo(AppType.PublicWebsite | AppType.Admin)]
        public int LicenseCount { get; set; }


        [JsonProperty("subscriptionPlanName"), VisibleTo(AppType.PublicWebsite | AppType.Admin)]
        public string SubscriptionPlanName { get; set; }


        [JsonProperty("planCostPerLicense"), VisibleTo(AppType.PublicWebsite | AppType.Admin)]
        public Money PlanCostPerLicense { get; set; }


        [JsonProperty("backgroundFeesPerLicense"), VisibleTo(AppType.PublicWebsite | AppType.Admin)]
        public IEnumerable<BackgroundFeeCost> BackgroundFeesPerLicense { get; set; }


        [JsonProperty("allBackgroundFeesPerLicense"), VisibleTo(AppType.PublicWebsite | AppType.Admin)]
        public Money AllBackgroundFeesPerLicense
        {
            get
            {
                // Sums the fees' minor units. With no fees the result is zero in AUD; otherwise
                // the currency code comes from the last fee read, and amounts are added without
                // any conversion between fees.
                var amountMinorUnits = 0;
                var currencyCode = "AUD";

                foreach (var bgFee in this.BackgroundFeesPerLicense)
                {
                    amountMinorUnits += bgFee.CostPerLicense.MinorUnitsAmount;
                    currencyCode = bgFee.CostPerLicense.CurrencyCode;
                }

                return new Money(amountMinorUnits, currencyCode);
            }
        }


        [JsonProperty("planCostTotal"), VisibleTo(AppType.PublicWebsite | AppType.Admin)]
        public Money PlanCostTotal
        {
            get
            {
                // Example: 3 licenses at 1500 minor units give 4500, in the plan's currency.
                return new Money(this.PlanCostPerLicense.MinorUnitsAmount * this.LicenseCount, this.PlanCostPerLicense.CurrencyCode);
            }
        }


        [JsonProperty("allBackgroundFeesTotal"), VisibleTo(AppType.PublicWebsite | AppType.Admin)]
        public Money AllBackgroundFeesTotal
        {
            get
            {
                return new Money(this.AllBackgroundFeesPerLicense.MinorUnitsAmount * this.LicenseCount, this.AllBackgroundFeesPerLicense.CurrencyCode);
            }
        }


        [JsonProperty("totalPerLicense"), VisibleTo(AppType.PublicWebsite | AppType.Admin)]
        public Money TotalPerLicense
        {
            get
            {
                // Per-license plan cost plus all fees per license, e.g. 1500 + 500 = 2000; the
                // currency code comes from the plan, not from the fees.
                return new Money(this.PlanCostPerLicense.MinorUnitsAmount + this.AllBackgroundFeesPerLicense.MinorUnitsAmount, this.PlanCostTotal.CurrencyCode);
            }
        }


        [JsonProperty("total"), VisibleTo(AppType.PublicWebsite | AppType.Admin)]
        public Money Total
        {
            get
            {
                // Equals TotalPerLicense times LicenseCount: 4500 + 1500 = 6000 for 3 licenses
                // with fees of 200 and 300 per license.
                return new Money(this.PlanCostTotal.MinorUnitsAmount + this.AllBackgroundFeesTotal.MinorUnitsAmount, this.PlanCostTotal.CurrencyCode);
            }
        }



        /// <summary>
        /// One background fee line; its CostPerLicense is the amount that
        /// AllBackgroundFeesPerLicense adds up.
        /// </summary>
        public class BackgroundFeeCost
        {
            [JsonProperty("backgroundFeeID"), VisibleTo(AppType.PublicWebsite | AppType.Admin)]
            public int BackgroundFeeID { get; set; }
            
            
            [JsonProperty("backgroundFeeAgencyName"), VisibleTo(AppType.PublicWebsite | AppType.Admin)]
            public string BackgroundFeeAgencyName { get; set; }


            [JsonProperty("backgroundFeeName"), VisibleTo(AppType.PublicWebsite | AppType.Admin)]
            public string BackgroundFeeName { get; set; }


            [JsonProperty("costPerLicense"), VisibleTo(AppType.PublicWebsite | AppType.Admin)]
            public Money CostPerLicense { get; set; }
        }
    }
}
