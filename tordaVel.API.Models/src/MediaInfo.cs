/*
 * Describes one media item for JSON. Every property is tagged VisibleTo for AppType.Bundler and
 * has a fixed camel-case JSON name. Title, Artist and Playlists start as null.
 */
using Newtonsoft.Json;

namespace tordaVel.API.Models {
	public class MediaInfo : Model {
		[VisibleTo( AppType.Bundler )]
		[JsonProperty( "id" )]
		public string ID { get; set; }

		[VisibleTo( AppType.Bundler )]
		[JsonProperty( "title" )]
		public string Title { get; set; } = null;

		[VisibleTo( AppType.Bundler )]
		[JsonProperty( "artist" )]
		public string Artist { get; set; } = null;

		[VisibleTo( AppType.Bundler )]
		[JsonProperty( "originalFileName" )]
		public string OriginalFileName { get; set; }

		[VisibleTo( AppType.Bundler )]
		[JsonProperty( "playlists" )]
		public string[] Playlists { get; set; } = null;
	}
}
