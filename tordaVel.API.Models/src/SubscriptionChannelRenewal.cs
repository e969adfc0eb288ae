/*
 * Records one renewal that links a subscription to a playlist category, with a timestamp, a
 * payment transaction ID, an amount, optional notes and optional loaded Subscription and Channel
 * objects. Every property is tagged VisibleTo Admin only.
 */
using Newtonsoft.Json;
using System;

namespace tordaVel.API.Models
{
    public class SubscriptionChannelRenewal : Model
    {
        /// <summary>
        /// The subscription and channel constants equal the JSON names of the Subscription and
        /// Channel properties.
        /// </summary>
        public static class Relationships
        {
            public const string Subscription = "subscription";
            public const string Channel = "channel";
            public const string PaymentTransaction = "paymentTransaction";
        }

        [JsonProperty("id"), VisibleTo(AppType.Admin)]
        public int ID { get; set; }
        
        
        [JsonProperty("subscriptionID"), VisibleTo(AppType.Admin)]
        public int SubscriptionID { get; set; }
        
        
        [JsonProperty("playlistCategoryID"), VisibleTo(AppType.Admin)]
        public int PlaylistCategoryID { get; set; }
        
        
        /// <summary>
        /// The JSON name is timestamp, without the UTC suffix of the property name, and the type is
        /// DateTime rather than the DateTimeOffset used in Subscription.
        /// </summary>
        [JsonProperty("timestamp"), VisibleTo(AppType.Admin)]
        public DateTime TimestampUTC { get; set; }
        
        
        [JsonProperty("paymentTransactionID"), VisibleTo(AppType.Admin)]
        public int PaymentTransactionID { get; set; }
        
        
        [JsonProperty("notes"), VisibleTo(AppType.Admin)]
        public string? Notes { get; set; }


        [JsonProperty("subscription"), VisibleTo(AppType.Admin)]
        public Subscription? Subscription { get; set; }


        [JsonProperty("transactionAmount"), VisibleTo(AppType.Admin)]
        public Decimal TransactionAmount { get; set; }


        [JsonProperty("channel"), VisibleTo(AppType.Admin)]
        public Channel? Channel { get; set; }
    }
}
