/*
 * Holds the record of one sign-in attempt as a JSON-mapped Model: when it happened, whether it
 * succeeded, the username and password hash given, the app type and device that made it, and where
 * from. Every property carries the same VisibleTo(AppType.Any) tag, so no field here is marked for
 * a narrower set of app types.
 */
using System;

namespace tordaVel.API.Models
{
	public class LoginAttempt : Model
	{
		[Newtonsoft.Json.JsonProperty("id")]
		[VisibleTo(AppType.Any)]
		public int ID { get; set; }

		[Newtonsoft.Json.JsonProperty("timestamp")]
		[VisibleTo(AppType.Any)]
		public DateTimeOffset Timestamp { get; set; }

		[Newtonsoft.Json.JsonProperty("successful")]
		[VisibleTo(AppType.Any)]
		public bool Successful { get; set; }

		[Newtonsoft.Json.JsonProperty("username")]
		[VisibleTo(AppType.Any)]
		public string Username { get; set; }

		[Newtonsoft.Json.JsonProperty("passwordHash")]
		[VisibleTo(AppType.Any)]
		public string PasswordHash { get; set; }

		[Newtonsoft.Json.JsonProperty("appType")]
		[VisibleTo(AppType.Any)]
		public AppType AppType { get; set; }

		[Newtonsoft.Json.JsonProperty("udid")]
		[VisibleTo(AppType.Any)]
		public string UDID { get; set; }

		[Newtonsoft.Json.JsonProperty("ipAddress")]
		[VisibleTo(AppType.Any)]
		public string IPAddress { get; set; }

		/// <summary>
		/// Nullable, so an attempt can be recorded with no licence attached; it then serialises as
		/// JSON null.
		/// </summary>
		[Newtonsoft.Json.JsonProperty("licenseID")]
		[VisibleTo(AppType.Any)]
		public int? LicenseID { get; set; }

		[Newtonsoft.Json.JsonProperty("platform")]
		[VisibleTo(AppType.Any)]
		public string Platform { get; set; }

		[Newtonsoft.Json.JsonProperty("osVersion")]
		[VisibleTo(AppType.Any)]
		public string OSVersion { get; set; }

		[Newtonsoft.Json.JsonProperty("appVersion")]
		[VisibleTo(AppType.Any)]
		public string AppVersion { get; set; }

		[Newtonsoft.Json.JsonProperty("device")]
		[VisibleTo(AppType.Any)]
		public string Device { get; set; }

		[Newtonsoft.Json.JsonProperty("userAgent")]
		[VisibleTo(AppType.Any)]
		public string UserAgent { get; set; }

		/// <summary>
		/// Location is one string, not separate numeric coordinates. Its accuracy sits beside it as
		/// an int, which is 0 when unset.
		/// </summary>
		[Newtonsoft.Json.JsonProperty("latLon")]
		[VisibleTo(AppType.Any)]
		public string LatLon { get; set; }

		[Newtonsoft.Json.JsonProperty("latLonAccuracyMetres")]
		[VisibleTo(AppType.Any)]
		public int LatLonAccuracyMetres { get; set; }
	}
}
