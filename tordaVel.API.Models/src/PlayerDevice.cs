/*
 * Describes a player device: its UDID, name, platform, operating system and version, model, user
 * agent, app version and location. Only the UDID, OS version, model and app version are also
 * tagged for PublicWebsite; the rest are tagged for Player and Admin only.
 */
namespace tordaVel.API.Models
{
	public class PlayerDevice : Model
	{
		[Newtonsoft.Json.JsonProperty("udid")]
		[VisibleTo(AppType.Player | AppType.PublicWebsite | AppType.Admin)]
		public string UDID { get; set; }

		[Newtonsoft.Json.JsonProperty("name")]
		[VisibleTo(AppType.Player | AppType.Admin)]
		public string Name { get; set; }

		[Newtonsoft.Json.JsonProperty("platform")]
		[VisibleTo(AppType.Player | AppType.Admin)]
		public string Platform { get; set; }

		[Newtonsoft.Json.JsonProperty("operatingSystem")]
		[VisibleTo(AppType.Player | AppType.Admin)]
		public string OperatingSystem { get; set; }

		[Newtonsoft.Json.JsonProperty("operatingSystemVersion")]
		[VisibleTo(AppType.Player | AppType.PublicWebsite | AppType.Admin)]
		public string OperatingSystemVersion { get; set; }

		[Newtonsoft.Json.JsonProperty("model")]
		[VisibleTo(AppType.Player | AppType.PublicWebsite | AppType.Admin)]
		public string Model { get; set; }

		[Newtonsoft.Json.JsonProperty("userAgent")]
		[VisibleTo(AppType.Player | AppType.Admin)]
		public string UserAgent { get; set; }

		[Newtonsoft.Json.JsonProperty("appVersion")]
		[VisibleTo(AppType.Player | AppType.PublicWebsite | AppType.Admin)]
		public string AppVersion { get; set; }

		/// <summary>
		/// Latitude, longitude and accuracy are separate nullable doubles, so a device with no
		/// location serialises them as null. LoginAttempt instead uses one LatLon string.
		/// </summary>
		[Newtonsoft.Json.JsonProperty("latitude")]
		[VisibleTo(AppType.Player | AppType.Admin)]
		public double? Latitude { get; set; }

		[Newtonsoft.Json.JsonProperty("longitude")]
		[VisibleTo(AppType.Player | AppType.Admin)]
		public double? Longitude { get; set; }

		[Newtonsoft.Json.JsonProperty("locationAccuracy")]
		[VisibleTo(AppType.Player | AppType.Admin)]
		public double? LocationAccuracy { get; set; }
	}
}
