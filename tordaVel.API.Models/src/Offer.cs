/*
 * Describes a client's promotional offer as a JSON-mapped Model: title, description, optional
 * start and end times, image and terms links, and how it is redeemed, optionally through an AR
 * experience. Every property is tagged for the Jukebox and Admin app types.
 */
using System;

namespace tordaVel.API.Models
{
	public class Offer : Model
	{
		[Newtonsoft.Json.JsonProperty("id")]
		[VisibleTo(AppType.Jukebox | AppType.Admin)]
		public int ID { get; set; }

		[Newtonsoft.Json.JsonProperty("title")]
		[VisibleTo(AppType.Jukebox | AppType.Admin)]
		public string Title { get; set; }

		/// <summary>
		/// The numeric key sits beside the Client object. The object is null unless it is set, so
		/// code that has only ClientID must not assume Client is loaded.
		/// </summary>
		[Newtonsoft.Json.JsonProperty("clientID")]
		[VisibleTo(AppType.Jukebox | AppType.Admin)]
		public int ClientID { get; set; }

		[Newtonsoft.Json.JsonProperty("client")]
		[VisibleTo(AppType.Jukebox | AppType.Admin)]
		public Client Client { get; set; }

		[Newtonsoft.Json.JsonProperty("startDateTime")]
		[VisibleTo(AppType.Jukebox | AppType.Admin)]
		public DateTimeOffset? StartDateTime { get; set; }

		[Newtonsoft.Json.JsonProperty("endDateTime")]
		[VisibleTo(AppType.Jukebox | AppType.Admin)]
		public DateTimeOffset? EndDateTime { get; set; }

		[Newtonsoft.Json.JsonProperty("description")]
		[VisibleTo(AppType.Jukebox | AppType.Admin)]
		public string Description { get; set; }

		/// <summary>
		/// This link is a Uri, so on deserialisation it must parse as a Uri, while the terms link
		/// below is a plain string.
		/// </summary>
		[Newtonsoft.Json.JsonProperty("imageURL")]
		[VisibleTo(AppType.Jukebox | AppType.Admin)]
		public Uri ImageURL { get; set; }

		[Newtonsoft.Json.JsonProperty("termsConditionsURL")]
		[VisibleTo(AppType.Jukebox | AppType.Admin)]
		public string TermsConditionsURL { get; set; }

		[Newtonsoft.Json.JsonProperty("isRedeemable")]
		[VisibleTo(AppType.Jukebox | AppType.Admin)]
		public bool IsRedeemable { get; set; }

		[Newtonsoft.Json.JsonProperty("redemptionCode")]
		[VisibleTo(AppType.Jukebox | AppType.Admin)]
		public string RedemptionCode { get; set; }

		[Newtonsoft.Json.JsonProperty("redemptionCodeType")]
		[VisibleTo(AppType.Jukebox | AppType.Admin)]
		public OfferRedemptionCodeType RedemptionCodeType { get; set; }

		[Newtonsoft.Json.JsonProperty("redemptionInstructions")]
		[VisibleTo(AppType.Jukebox | AppType.Admin)]
		public string RedemptionInstructions { get; set; }

		/// <summary>
		/// Nullable: an offer need not have an AR experience. When it has one, the related object
		/// can travel in ARExperience.
		/// </summary>
		[Newtonsoft.Json.JsonProperty("arExperienceID")]
		[VisibleTo(AppType.Jukebox | AppType.Admin)]
		public int? ARExperienceID { get; set; }

		[Newtonsoft.Json.JsonProperty("arExperience")]
		[VisibleTo(AppType.Jukebox | AppType.Admin)]
		public ARExperience ARExperience { get; set; }

		[Newtonsoft.Json.JsonProperty("arInstructions")]
		[VisibleTo(AppType.Jukebox | AppType.Admin)]
		public string ARInstructions { get; set; }

		/// <summary>
		/// Relationship names that match the JSON names of the Client and ARExperience properties.
		/// </summary>
		public static class Relationships
		{
			public const string Client = "client";
			public const string ARExperience = "arExperience";
		}
	}
}
