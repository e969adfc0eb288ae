/*
 * Describes one background-music license fee: its agency, a description of the license type, a
 * monthly cost as Money, and flags for cafe-only and PPCA restaurant fees. It is a plain
 * JSON-mapped record with no behaviour.
 */
using System;

using Newtonsoft.Json;

namespace tordaVel.API.Models
{
	public class BackgroundLicenseFee : Model
	{
		[JsonProperty("id"), VisibleTo(AppType.PublicWebsite | AppType.Admin)]
		public int ID { get; set; }

		[JsonProperty("agency"), VisibleTo(AppType.PublicWebsite | AppType.Admin)]
		public BackgroundLicenseFeeAgency Agency { get; set; }

		/// <summary>
		/// Type of license within the agency
		/// </summary>
		[JsonProperty("description"), VisibleTo(AppType.PublicWebsite | AppType.Admin)]
		public string Description { get; set; }

		[JsonProperty("cafeOnly"), VisibleTo(AppType.PublicWebsite | AppType.Admin)]
		public bool CafeOnly { get; set; }

		[JsonProperty("monthlyCost"), VisibleTo(AppType.PublicWebsite | AppType.Admin)]
		public Money MonthlyCost { get; set; }

		[JsonProperty("isPPCARestaurantLicenseFee"), VisibleTo(AppType.PublicWebsite | AppType.Admin)]
		public bool IsPPCARestaurantLicenseFee { get; set; }
	}
}
