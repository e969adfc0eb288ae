using System;
using Newtonsoft.Json.Linq;
using tordaVel.API.Models;
using Xunit;

namespace tordaVel.Tests.API
{
	public class SerialiserTests
	{
		[Fact]
		public void ASerialisedModelCarriesOnlyThePropertiesVisibleToTheApp()
		{
			var song = new Song { ID = "s1", Title = "Song", RecordCompany = "Label", ISRC = "AU123" };

			var forPlayer = JObject.Parse(song.Serialise(AppType.Player));
			var forAdmin = JObject.Parse(song.Serialise(AppType.Admin));

			Assert.Equal("Song", (string)forPlayer["title"]);
			Assert.Null(forPlayer["recordCompany"]);
			Assert.Null(forPlayer["isrc"]);
			Assert.Equal("Label", (string)forAdmin["recordCompany"]);
			Assert.Equal("AU123", (string)forAdmin["isrc"]);
		}

		[Fact]
		public void DatesRoundTripInTheObjectFormAndAreReadFromStringsAndNumbers()
		{
			var value = new DateTimeOffset(2024, 3, 5, 10, 30, 15, 250, TimeSpan.FromHours(11));
			var json = new ServerTimestamp { Value = value }.Serialise(AppType.Player);

			var dateObject = JObject.Parse(json)["value"];
			Assert.Equal(39600, (int)dateObject["offsetSeconds"]);
			Assert.Contains("\"iso8601\": \"2024-03-05T10:30:15.250+11:00\"", json);
			Assert.Equal(value, Model.Deserialise<ServerTimestamp>(json, AppType.Player).Value);
			Assert.Equal(value.Offset, Model.Deserialise<ServerTimestamp>(json, AppType.Player).Value.Offset);

			var fromString = Model.Deserialise<ServerTimestamp>("{\"value\":\"2024-03-04T23:30:15Z\"}", AppType.Player);
			Assert.Equal(new DateTimeOffset(2024, 3, 4, 23, 30, 15, TimeSpan.Zero), fromString.Value);

			var fromNumber = Model.Deserialise<ServerTimestamp>("{\"value\":1709595015.5}", AppType.Player);
			Assert.Equal(DateTimeOffset.FromUnixTimeMilliseconds(1709595015500), fromNumber.Value);
		}

		[Fact]
		public void UnknownFieldsGoThroughExtra()
		{
			var playlist = Model.Deserialise<Playlist>("{\"id\":3,\"extra\":{\"isAggregate\":true,\"sortOrder\":4,\"items\":[{\"id\":\"a\"}]}}", AppType.Player);

			Assert.True((bool)playlist.Extra.isAggregate);
			Assert.Equal(4, (int)playlist.Extra.sortOrder);
			Assert.IsType<JArray>(playlist.Extra.items);
			Assert.Null(playlist.Extra.isRecurrent);

			playlist.Extra.lastSeen = "today";
			Assert.Equal("today", (string)JObject.Parse(playlist.Serialise(AppType.Player))["extra"]["lastSeen"]);
			Assert.Null(JObject.Parse(new Song { ID = "s" }.Serialise(AppType.Player))["extra"]);
		}
	}
}
