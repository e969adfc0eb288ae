/*
 * Holds a password-reset request's creation time, as a DateTime without an offset, and its GUID
 * string, tagged for Jukebox only.
 */
using System;

namespace tordaVel.API.Models
{
	public class PasswordReset : Model
	{
		[Newtonsoft.Json.JsonProperty("createdTimestamp")]
		[VisibleTo(AppType.Jukebox)]
		public DateTime CreatedTimestamp { get; set; }

		[Newtonsoft.Json.JsonProperty("guid")]
		[VisibleTo(AppType.Jukebox)]
		public string GUID { get; set; }
	}
}
