using System;

using Newtonsoft.Json;

namespace tordaVel.API.Models
{
	/// <summary>
	/// A Model, not an AudioMedia; the AudioMedia converter produces AdvertisementMedia instead.
	/// </summary>
	public class Advertisement : Model
	{
		[JsonProperty("audioMediaID"), VisibleTo(AppType.Admin)]
		public string AudioMediaID { get; set; }

		[JsonProperty("clientID"), VisibleTo(AppType.Admin)]
		public int ClientID { get; set; }

		[JsonProperty("title"), VisibleTo(AppType.Admin)]
		public string Title { get; set; }

		/// <summary>
		/// Both dates are nullable DateTimeOffset values, so each carries its own offset alongside
		/// TimeZone.
		/// </summary>
		[JsonProperty("dateStart"), VisibleTo(AppType.Admin)]
		public DateTimeOffset? DateStart { get; set; }

		[JsonProperty("dateEnd"), VisibleTo(AppType.Admin)]
		public DateTimeOffset? DateEnd { get; set; }

		[JsonProperty("volumeOffset"), VisibleTo(AppType.Admin)]
		public double VolumeOffset { get; set; }

		[JsonProperty("storeGroupID"), VisibleTo(AppType.Admin)]
		public int? StoreGroupID { get; set; }

		/// <summary>
		/// Original timezone of the advertisement as per Windows Standard Time Zone IDs.
		/// We use .NET's TimeZoneInfo to work natively with Windows Standard Time Zone IDs
		/// https://msdn.microsoft.com/en-au/website/api/system.timezoneinfo.findsystemtimezonebyid
		/// </summary>
		[JsonProperty("timeZone"), VisibleTo(AppType.Admin)]
		public string TimeZone { get; set; }
	}
}
