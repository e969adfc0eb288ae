/*
 * Tests three background jobs, each with its own PlayerHost. The first sends tracked playback
 * events to the API in batches. The second runs a shell process with a time limit. The third
 * answers a log request by uploading gzipped logs. Assertions read back what the host recorded:
 * the named API calls in Calls, or the raw upload caught by the host's other handler.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging.Abstractions;
using Newtonsoft.Json.Linq;
using tordaVel.Player;
using tordaVel.Player.Models;
using tordaVel.Player.Services;
using Xunit;

namespace tordaVel.Tests.Player
{
	/// <summary>
	/// What the player does in the background: tracked events and logs sent to the API, and commands run on the device.
	/// </summary>
	public class BackgroundTests
	{
		/// <summary>
		/// The file name at the end of the URL, such as played.m4a, is what an event carries as its
		/// data.
		/// </summary>
		static SubscriptionSong Song(string id) => new SubscriptionSong { URL = new Uri($"file:///media/{id}.m4a"), Title = id };

		[Fact]
		public async Task TrackedEventsAreSentInABatchAndKeptWhenTheUploadFails()
		{
			using var host = new PlayerHost();
			var account = new AccountService(NullLogger<AccountService>.Instance, host, host.API);
			var analytics = new AnalyticsService(NullLogger<AnalyticsService>.Instance, host.Settings, account, host.API);
			analytics.TrackMediaPlayback(Song("played"));
			analytics.TrackSongFavourite(Song("liked"));
			analytics.TrackSongBlock(Song("blocked"));
			analytics.TrackFailedPlayback(Song("broken"));

			// The first upload fails and the four events are kept. The second upload sends them
			// all. The third has nothing queued and makes no call, so two calls are made in all.
			host.Methods["trackEventsForDevice"] = p => PlayerHost.Error(-32603, "Down");
			await analytics.UploadTrackedEventsBatchAsync();
			host.Methods["trackEventsForDevice"] = p => null;
			await analytics.UploadTrackedEventsBatchAsync();
			await analytics.UploadTrackedEventsBatchAsync();

			var uploads = host.Calls.Where(c => c.method == "trackEventsForDevice").ToList();
			Assert.Equal(2, uploads.Count);
			var events = (JArray)uploads[1].parameters["trackedEvents"];
			Assert.Equal(host.Settings.DeviceID, (string)uploads[1].parameters["deviceUDID"]);
			// Event types follow the order of tracking: playback 1, favourite 2, block 3, failed
			// playback 4.
			Assert.Equal(new[] { 1, 2, 3, 4 }, events.Select(e => (int)e["type"]));
			Assert.Equal(new[] { "played.m4a", "liked.m4a", "blocked.m4a", "broken.m4a" }, events.Select(e => (string)e["data"]));
			Assert.All(events, e => Assert.Equal(host.Settings.DeviceID, (string)e["udid"]));
		}

		[Fact]
		public async Task AProcessIsReadWhileItRunsAndStoppedAtItsMaximumTime()
		{
			// 200000 bytes on standard error would fill a pipe that nobody read. Getting "done"
			// back within ten seconds shows both streams are drained while the process runs, and
			// that only standard output becomes Output.
			var chatty = await Shell.ExecuteAsync("/bin/sh", "-c \"/usr/bin/head -c 200000 /dev/zero >&2; echo done\"").WaitAsync(TimeSpan.FromSeconds(10));
			Assert.Equal("done", chatty.Output);

			// After 500 ms the sleeping process is stopped, and what it had printed so far is the
			// result.
			var slow = await Shell.ExecuteAsync("/bin/sh", "-c \"echo started; /usr/bin/sleep 30\"", maximumTime: TimeSpan.FromMilliseconds(500)).WaitAsync(TimeSpan.FromSeconds(10));
			Assert.Equal("started", slow.Output);
		}

		[Fact]
		public async Task ALogRequestUploadsTheLogsOfItsDaysGzipped()
		{
			byte[] upload = null;
			string uploadName = null;
			PlayerHost host = null;
			// host is declared first so the handler can read its DeviceID; any request other than
			// the expected POST gets 404.
			host = new PlayerHost(other: request =>
			{
				if (request.Method != "POST" || request.URL.AbsolutePath != $"/devices/{host.Settings.DeviceID}/logs/0f8fad5b-d9cb-469f-a165-70867728950e")
					return (404, new byte[0]);
				upload = request.Body;
				uploadName = request.Headers["X-LogDataName"];
				return (200, new byte[0]);
			});
			using var _ = host;
			// daysToSend of 2 takes today's and yesterday's logs, whether they end in .txt or
			// .log.
			host.Methods["checkForLogRequest"] = p => new JObject
			{
				["id"] = "0f8fad5b-d9cb-469f-a165-70867728950e",
				["requestTimestamp"] = DateTimeOffset.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss\\Z"),
				["daysToSend"] = 2,
			};
			var logs = host.LogsDirectory();
			File.WriteAllText(Path.Combine(logs, "tordaVel-today.txt"), "today's line\n");
			File.WriteAllText(Path.Combine(logs, "tordaVel-yesterday.log"), "yesterday's line\n");
			File.WriteAllText(Path.Combine(logs, "tordaVel-old.txt"), "old line\n");
			// Five days old, so outside the two days asked for.
			File.SetLastWriteTimeUtc(Path.Combine(logs, "tordaVel-old.txt"), DateTime.UtcNow.AddDays(-5));
			// Not named like the log files, and left out of the upload.
			File.WriteAllText(Path.Combine(logs, "crash.dmp"), "not a log\n");

			var tasks = new TaskRunnerService(NullLogger<TaskRunnerService>.Instance, host, host.Settings, new NETStandardPlatformService(), host.API, null, null, null, null);
			await tasks.CheckForLogRequestAsync();

			Assert.Equal(host.Settings.DeviceID, (string)host.Calls.Single(c => c.method == "checkForLogRequest").parameters["deviceUDID"]);
			Assert.Equal("0f8fad5b-d9cb-469f-a165-70867728950e.gz", uploadName);
			using var unzipped = new StreamReader(new GZipStream(new MemoryStream(upload), CompressionMode.Decompress), Encoding.UTF8);
			var text = unzipped.ReadToEnd();
			Assert.Contains("today's line", text);
			Assert.Contains("yesterday's line", text);
			Assert.DoesNotContain("old line", text);
			Assert.DoesNotContain("not a log", text);
			// The gzip file made for the upload is removed from the logs directory afterwards.
			Assert.False(File.Exists(Path.Combine(logs, "0f8fad5b-d9cb-469f-a165-70867728950e.gz")));
		}
	}
}
