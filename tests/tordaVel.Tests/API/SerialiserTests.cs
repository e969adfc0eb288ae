/*
 * Checks model serialisation for each app type. It covers which properties each app type sees, how
 * dates are written and read, and how fields outside a model's declared ones pass through its
 * Extra object. One test also parses a user-agent string into its parts and checks that a
 * malformed one is given up quickly.
 */
using System;
using System.Threading.Tasks;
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
			// Record company and ISRC are left out for the player but written for the admin app,
			// so what appears depends on the AppType passed to Serialise.
			Assert.Null(forPlayer["recordCompany"]);
			Assert.Null(forPlayer["isrc"]);
			Assert.Equal("Label", (string)forAdmin["recordCompany"]);
			Assert.Equal("AU123", (string)forAdmin["isrc"]);

			// The nested properties object must survive a read and a write unchanged.
			var contactEvent = Model.Deserialise<TordaVelContactEvent>("{\"emailAddress\":\"a@b.c\",\"properties\":{\"source\":\"web\",\"page\":\"pricing\"}}", AppType.Admin);
			var properties = JObject.Parse(contactEvent.Serialise(AppType.Admin))["properties"];
			Assert.Equal("web", (string)properties["source"]);
			Assert.Equal("pricing", (string)properties["page"]);
		}

		[Fact]
		public void AUserAgentIsReadIntoItsPartsAndOneThatNearlyMatchesIsGivenUpAtOnce()
		{
			var userAgent = UserAgent.Parse("tordaVel/3.2.1.400 (HP HP ProDesk; Microsoft Windows 10.0.19045; Runtime .NETCoreApp,Version=v10.0,WPF; Screen size 1920x1080; density 1.00; TimeZone [AUS Eastern Standard Time])");

			Assert.Equal(UserAgentPlatform.Windows, userAgent.Platform);
			Assert.Equal("Windows", userAgent.OperatingSystem);
			Assert.Equal(new Version(10, 0, 19045), userAgent.OperatingSystemVersion);
			Assert.Equal(new Version(3, 2, 1, 400), userAgent.AppVersion);
			Assert.Equal("HP ProDesk", userAgent.Device);
			Assert.Equal(".NETCoreApp,Version=v10.0", userAgent.Runtime);
			Assert.Equal("AUS Eastern Standard Time", userAgent.TimeZone);

			// The parse runs on another task with a five-second bound, so a parse that takes too
			// long fails the test rather than hanging it. The near-miss must also yield no
			// operating system.
			var nearMiss = Task.Run(() => UserAgent.Parse("tordaVel/3.2.1.400 (HP ProDesk; Windows 10.0.19045 (Build 19045 Service Pack 1 Enterprise)); Runtime"));
			Assert.True(nearMiss.Wait(TimeSpan.FromSeconds(5)));
			Assert.Null(nearMiss.Result.OperatingSystem);
		}

		[Fact]
		public void DatesRoundTripInTheObjectFormAndAreReadFromStringsAndNumbers()
		{
			var value = new DateTimeOffset(2024, 3, 5, 10, 30, 15, 250, TimeSpan.FromHours(11));
			var json = new ServerTimestamp { Value = value }.Serialise(AppType.Player);

			var dateObject = JObject.Parse(json)["value"];
			// An offset of 11 hours is written as 11 × 3600 = 39600 seconds, beside an ISO 8601
			// string with milliseconds.
			Assert.Equal(39600, (int)dateObject["offsetSeconds"]);
			Assert.Contains("\"iso8601\": \"2024-03-05T10:30:15.250+11:00\"", json);
			Assert.Equal(value, Model.Deserialise<ServerTimestamp>(json, AppType.Player).Value);
			// DateTimeOffset equality compares instants only, so the offset is checked separately.
			Assert.Equal(value.Offset, Model.Deserialise<ServerTimestamp>(json, AppType.Player).Value.Offset);

			var fromString = Model.Deserialise<ServerTimestamp>("{\"value\":\"2024-03-04T23:30:15Z\"}", AppType.Player);
			Assert.Equal(new DateTimeOffset(2024, 3, 4, 23, 30, 15, TimeSpan.Zero), fromString.Value);

			// A number is read as Unix seconds with a fraction, so 1709595015.5 s becomes
			// 1709595015500 ms.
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
			// A field absent from Extra reads as null rather than throwing, and a field newly set
			// on it is written back out.
			Assert.Null(playlist.Extra.isRecurrent);

			playlist.Extra.lastSeen = "today";
			Assert.Equal("today", (string)JObject.Parse(playlist.Serialise(AppType.Player))["extra"]["lastSeen"]);
			// A model given no extra fields writes no extra key at all.
			Assert.Null(JObject.Parse(new Song { ID = "s" }.Serialise(AppType.Player))["extra"]);
		}
	}
}
