/*
 * Carries one named set of audio compressor parameters for the Player app. A key plus label and
 * description text sit alongside threshold, ratio, attack, release, headroom and output gain.
 */
using Newtonsoft.Json;

namespace tordaVel.API.Models
{
	public class AudioCompressorSettings : Model
	{
		[JsonProperty("key"), VisibleTo(AppType.Player)]
		public string Key { get; set; }

		[JsonProperty("appSettingsLabel"), VisibleTo(AppType.Player)]
		public string AppSettingsLabel { get; set; }

		[JsonProperty("appSettingsDescription"), VisibleTo(AppType.Player)]
		public string AppSettingsDescription { get; set; }

		/// <summary>
		/// Each tuning value is an unconstrained float; nothing here fixes its unit or valid range.
		/// </summary>
		[JsonProperty("threshold"), VisibleTo(AppType.Player)]
		public float Threshold { get; set; }

		[JsonProperty("ratio"), VisibleTo(AppType.Player)]
		public float Ratio { get; set; }

		[JsonProperty("attack"), VisibleTo(AppType.Player)]
		public float Attack { get; set; }

		[JsonProperty("release"), VisibleTo(AppType.Player)]
		public float Release { get; set; }

		[JsonProperty("headroom"), VisibleTo(AppType.Player)]
		public float Headroom { get; set; }

		[JsonProperty("outputGain"), VisibleTo(AppType.Player)]
		public float OutputGain { get; set; }
	}
}
