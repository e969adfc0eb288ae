/*
 * Holds a password-reset record for the Admin app: when it was created and its GUID string.
 */
using System;

using Newtonsoft.Json;

namespace tordaVel.API.Models
{
	public class AdminPasswordReset : Model
	{
		[JsonProperty("createdTimestamp"), VisibleTo(AppType.Admin)]
		public DateTime CreatedTimestamp { get; set; }

		[JsonProperty("guid"), VisibleTo(AppType.Admin)]
		public string GUID { get; set; }
	}
}
