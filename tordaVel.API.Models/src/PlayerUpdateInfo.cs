/*
 * Tells a player device which revision to update to and where to download it.
 */
using System;

namespace tordaVel.API.Models
{
	public class PlayerUpdateInfo : Model
	{
		/// <summary>
		/// Unlike the other two properties, this one has no VisibleTo tag.
		/// </summary>
		[Newtonsoft.Json.JsonProperty("deviceUDID")]
		public string DeviceUDID { get; set; }

		[Newtonsoft.Json.JsonProperty("revision")]
		[VisibleTo(AppType.Player)]
		public int Revision { get; set; }

		[Newtonsoft.Json.JsonProperty("downloadURL")]
		[VisibleTo(AppType.Player)]
		public Uri DownloadURL { get; set; }
	}
}
