/*
 * Records one payment for a client: the amount, a description, and the payment gateway's outcome,
 * error, transaction ID and authorisation code.
 */
using System;

namespace tordaVel.API.Models
{
	public class PaymentTransaction : Model
	{
		[Newtonsoft.Json.JsonProperty("id")]
		[VisibleTo(AppType.PublicWebsite | AppType.Admin)]
		public int ID { get; set; }

		[Newtonsoft.Json.JsonProperty("timestamp")]
		[VisibleTo(AppType.PublicWebsite | AppType.Admin)]
		public DateTimeOffset Timestamp { get; set; }

		[Newtonsoft.Json.JsonProperty("clientID")]
		[VisibleTo(AppType.PublicWebsite | AppType.Admin)]
		public int ClientID { get; set; }

		[Newtonsoft.Json.JsonProperty("clientName")]
		[VisibleTo(AppType.PublicWebsite | AppType.Admin)]
		public string ClientName { get; set; }

		/// <summary>
		/// Tagged for any app type, while every other property is limited to PublicWebsite and
		/// Admin.
		/// </summary>
		[Newtonsoft.Json.JsonProperty("client")]
		[VisibleTo(AppType.Any)]
		public Client Client { get; set; }

		/// <summary>
		/// A plain integer of cents rather than a Money, so no currency code travels with it.
		/// </summary>
		[Newtonsoft.Json.JsonProperty("amountInCents")]
		[VisibleTo(AppType.PublicWebsite | AppType.Admin)]
		public int AmountInCents { get; set; }

		[Newtonsoft.Json.JsonProperty("description")]
		[VisibleTo(AppType.PublicWebsite | AppType.Admin)]
		public string Description { get; set; }

		/// <summary>
		/// Has three states: true, false, or null when no result has been set.
		/// </summary>
		[Newtonsoft.Json.JsonProperty("gatewaySuccess")]
		[VisibleTo(AppType.PublicWebsite | AppType.Admin)]
		public bool? GatewaySuccess { get; set; }

		[Newtonsoft.Json.JsonProperty("gatewayError")]
		[VisibleTo(AppType.PublicWebsite | AppType.Admin)]
		public string GatewayError { get; set; }

		[Newtonsoft.Json.JsonProperty("gatewayTransactionID")]
		[VisibleTo(AppType.PublicWebsite | AppType.Admin)]
		public string GatewayTransactionID { get; set; }

		[Newtonsoft.Json.JsonProperty("gatewayAuthorisationCode")]
		[VisibleTo(AppType.PublicWebsite | AppType.Admin)]
		public string GatewayAuthorisationCode { get; set; }

		public static class Relationships
		{
			public const string Client = "client";
		}
	}
}
