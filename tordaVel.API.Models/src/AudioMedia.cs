/*
 * Defines the shared shape of playable media, song or advertisement, plus a Json.NET converter
 * that picks the concrete type when a bare AudioMedia is asked for. Converter.ReadJson buffers the
 * JSON object, inspects its id, and hands the same JSON back to the serializer as
 * AdvertisementMedia or Song. The class is abstract with a protected constructor, so instances
 * come only from subclasses.
 */
using System;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace tordaVel.API.Models
{
	/// <summary>
	/// An abstract generic representation of audio media.
	/// </summary>
	/// <seealso cref="Song"/>
	/// <seealso cref="Advertisement"/>
	public abstract class AudioMedia : Model
	{
		[JsonProperty("id"), VisibleTo(AppType.Player | AppType.Jukebox | AppType.PublicWebsite | AppType.Admin | AppType.Task)]
		public string ID { get; set; }

		[JsonProperty("fileHash"), VisibleTo(AppType.Player | AppType.Admin | AppType.Task)]
		public string FileHash { get; set; }

		[JsonProperty("fileHash256"), VisibleTo(AppType.Player | AppType.Admin | AppType.Task)]
		public string FileHash256 { get; set; }
		
		[JsonProperty("fileSize"), VisibleTo(AppType.Player | AppType.Admin | AppType.Task)]
		public long FileSize { get; set; }

		[JsonProperty("fileSize256"), VisibleTo(AppType.Player | AppType.Admin | AppType.Task)]
		public long FileSize256 { get; set; }

		/// <summary>
		/// The original file name of the media
		/// </summary>
		[JsonProperty("originalFileName"), VisibleTo(AppType.Admin | AppType.Task)]
		public string OriginalFileName { get; set; }

		/// <summary>
		/// The title of the media
		/// </summary>
		[JsonProperty("title"), VisibleTo(AppType.Player | AppType.Jukebox | AppType.PublicWebsite | AppType.Admin | AppType.Task)]
		public string Title { get; set; }

		[JsonProperty("duration"), VisibleTo(AppType.Player | AppType.Jukebox | AppType.PublicWebsite | AppType.Admin | AppType.Task)]
		public double Duration { get; set; }

		[JsonProperty("volumeOffset"), VisibleTo(AppType.Player | AppType.Admin | AppType.Task)]
		public double VolumeOffset { get; set; }

		protected AudioMedia() { }

		internal class Converter : JsonConverter
		{
			/// <summary>
			/// Matching only the exact AudioMedia type stops the converter from re-entering when
			/// ReadJson asks the serializer for Song or AdvertisementMedia.
			/// </summary>
			public override bool CanConvert(Type objectType) => objectType == typeof(AudioMedia);

			/// <summary>
			/// With CanWrite false, Json.NET writes these objects with its default serialization,
			/// so WriteJson is not reached.
			/// </summary>
			public override bool CanWrite => false;

			public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
			{
				JObject jObject = JObject.Load(reader);

				// The API provides no means of discriminating on object type. We have to use the file name
				bool isAdvertisement = System.IO.Path.GetFileNameWithoutExtension(jObject["id"].Value<string>()).EndsWith("_ad", StringComparison.OrdinalIgnoreCase);

				// Example: id "promo_AD.mp3" gives "promo_AD", which ends with "_ad" when case is
				// ignored, so the result is AdvertisementMedia; "track.mp3" gives a Song.
				if (isAdvertisement)
				{
					return jObject.ToObject<AdvertisementMedia>(serializer);
				}
				else
				{
					return jObject.ToObject<Song>(serializer);
				}
			}

			public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) => throw new NotImplementedException();
		}
	}
}
