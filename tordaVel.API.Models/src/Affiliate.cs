/*
 * Carries an affiliate's profile as plain JSON-mapped properties: identity and contact details,
 * bank and PayPal payout details, commission rate, referral code, creation time and reward
 * settings. It has no methods, so nothing here checks formats, ranges or required fields, and
 * every value is kept as deserialized. Unlike most models in this namespace it has no Model base
 * class. Every property carries the same VisibleTo(PublicWebsite | Admin) mark.
 */
using System;

using Newtonsoft.Json;

namespace tordaVel.API.Models
{
	public class Affiliate
	{
		[JsonProperty("id"), VisibleTo(AppType.PublicWebsite | AppType.Admin)]
		public int ID { get; set; }

		[JsonProperty("firstName"), VisibleTo(AppType.PublicWebsite | AppType.Admin)]
		public string FirstName { get; set; }

		[JsonProperty("lastName"), VisibleTo(AppType.PublicWebsite | AppType.Admin)]
		public string LastName { get; set; }

		[JsonProperty("organisation"), VisibleTo(AppType.PublicWebsite | AppType.Admin)]
		public string Organisation { get; set; }

		[JsonProperty("phone"), VisibleTo(AppType.PublicWebsite | AppType.Admin)]
		public string Phone { get; set; }

		[JsonProperty("emailAddress"), VisibleTo(AppType.PublicWebsite | AppType.Admin)]
		public string EmailAddress { get; set; }

		[JsonProperty("swiftCode"), VisibleTo(AppType.PublicWebsite | AppType.Admin)]
		public string SwiftCode { get; set; }

		[JsonProperty("bsb"), VisibleTo(AppType.PublicWebsite | AppType.Admin)]
		public string BSB { get; set; }

		[JsonProperty("accountNumber"), VisibleTo(AppType.PublicWebsite | AppType.Admin)]
		public string AccountNumber { get; set; }

		[JsonProperty("accountName"), VisibleTo(AppType.PublicWebsite | AppType.Admin)]
		public string AccountName { get; set; }

		[JsonProperty("payPalUsername"), VisibleTo(AppType.PublicWebsite | AppType.Admin)]
		public string PayPalUsername { get; set; }

		/// <summary>
		/// A whole number; this code gives the rate no unit or range.
		/// </summary>
		[JsonProperty("commissionRate"), VisibleTo(AppType.PublicWebsite | AppType.Admin)]
		public int CommissionRate { get; set; }

		[JsonProperty("referralCode"), VisibleTo(AppType.PublicWebsite | AppType.Admin)]
		public string ReferralCode { get; set; }

		/// <summary>
		/// DateTimeOffset keeps the offset the value was created with, not only a UTC instant.
		/// </summary>
		[JsonProperty("dateCreated"), VisibleTo(AppType.PublicWebsite | AppType.Admin)]
		public DateTimeOffset DateCreated { get; set; }

		/// <summary>
		/// Type of gift for the affiliate
		/// </summary>
		[JsonProperty("rewardType"), VisibleTo(AppType.PublicWebsite | AppType.Admin)]
		public AffiliateRewardType RewardType { get; set; }

		/// <summary>
		/// Amount of gift given to the affiliate
		/// </summary>
		[JsonProperty("rewardQuantity"), VisibleTo(AppType.PublicWebsite | AppType.Admin)]
		public int? RewardQuantity { get; set; }
	}
}
