/*
 * Tests the path subscription playlists take from the API to the device. GetPlaylistsAsync turns
 * the API's JSON into playlists of undownloaded songs and adverts, and SQLiteDatabaseService
 * stores them. MediaLibraryService syncs them and reports changes, and AudioMediaDownloadService
 * fetches their files and marks them downloaded. The builders below shape the API's JSON, and each
 * test stubs the named calls it needs on a PlayerHost. The download tests also serve the audio
 * from the host's other handler. The last test marks files as downloaded directly and queries the
 * library by artist, album, genre, BPM and search text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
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
	/// Subscription playlists from the API into the library database, their downloads, and the library's queries.
	/// </summary>
	public class LibraryTests
	{
		/// <summary>
		/// Every song gets size and hash fields for both qualities, 1000 bytes with hash-{id} and
		/// 2000 bytes with hash256-{id}, so a test can tell which quality was read.
		/// </summary>
		static JObject Song(string id, string title, string artist, string album, int year, int bpm, params string[] genres) => new JObject
		{
			["id"] = id, ["title"] = title, ["duration"] = 181.5, ["volumeOffset"] = -2.5,
			["fileHash"] = "hash-" + id, ["fileSize"] = 1000, ["fileHash256"] = "hash256-" + id, ["fileSize256"] = 2000,
			["artist"] = artist, ["album"] = album, ["year"] = year, ["track"] = 3, ["recordCompany"] = "Label",
			["genres"] = new JArray(genres), ["beatsPerMinute"] = bpm, ["isPartOfCompilation"] = false,
			["extra"] = new JObject { ["url"] = $"https://media.example/audio/{id}.m4a" },
		};

		/// <summary>
		/// An advert has no artist, album, genres or high-quality fields.
		/// </summary>
		static JObject Advert(string id) => new JObject
		{
			["id"] = id, ["title"] = "Sale now on", ["duration"] = 30, ["volumeOffset"] = 0, ["fileHash"] = "hash-" + id, ["fileSize"] = 300,
			["extra"] = new JObject { ["url"] = $"https://media.example/audio/{id}.m4a" },
		};

		/// <summary>
		/// isAdvertisements decides the playlist type, and the items sit under extra.
		/// </summary>
		static JObject Playlist(int id, string name, int sortOrder, bool isAdvertisements, params JObject[] items) => new JObject
		{
			["id"] = id, ["name"] = name,
			["extra"] = new JObject { ["items"] = new JArray(items), ["isAdvertisements"] = isAdvertisements, ["isRecurrent"] = false, ["isAggregate"] = false, ["sortOrder"] = sortOrder },
		};

		/// <summary>
		/// Morning (id 11, sortOrder 2) has two songs; Ads (id 12, sortOrder 1) has one advert.
		/// </summary>
		static readonly JArray SubscriptionPlaylists = new JArray(
			Playlist(11, "Morning", 2, false, Song("s1", "Sunrise", "Ada", "Dawn", 2019, 92, "Jazz"), Song("s2", "Coffee", "Ada", "Dawn", 2019, 124, "Jazz", "Soul")),
			Playlist(12, "Ads", 1, true, Advert("promo_ad")));

		static SQLiteDatabaseService Database(PlayerHost host) => new SQLiteDatabaseService(NullLogger<SQLiteDatabaseService>.Instance, host);

		[Fact]
		public async Task ThePlaylistsOfTheAPIBecomeSubscriptionPlaylistsOfSongsAndAdvertisements()
		{
			using var host = new PlayerHost();
			host.Methods["getPlaylistsForPlayer"] = p => SubscriptionPlaylists;

			// The last argument asks for high quality; both calls read the same JSON.
			var standard = (await host.API.GetPlaylistsAsync("device-1", 5000000, false, CancellationToken.None)).ToList();
			var highQuality = (await host.API.GetPlaylistsAsync("device-1", 5000000, true, CancellationToken.None)).ToList();

			var request = host.Calls.First(c => c.method == "getPlaylistsForPlayer").parameters;
			Assert.Equal("device-1", (string)request["deviceUDID"]);
			Assert.Equal(5000000, (long)request["availableStorageInBytes"]);
			// Keys are TordaVel- followed by the API id, in the API's order, even though Ads has
			// the lower sortOrder.
			Assert.Equal(new[] { "TordaVel-11", "TordaVel-12" }, standard.Select(p => p.Key));
			Assert.IsType<AdvertisementsPlaylist>(standard[1]);
			Assert.Equal(2, standard[0].SortOrder);

			// Items[1] is the second song, so its PlaylistTrack is 2, and its duration of 181.5 is
			// read as seconds.
			var song = Assert.IsType<UndownloadedSubscriptionSong>(standard[0].Items[1]);
			Assert.Equal("s2.m4a", song.ID);
			Assert.Equal(new Uri("https://media.example/audio/s2.m4a"), song.URL);
			Assert.Equal(("Coffee", "Ada", "Dawn", 2019, 124), (song.Title, song.Artist, song.Album, song.Year, song.BeatsPerMinute));
			Assert.Equal(new[] { "Jazz", "Soul" }, song.Genres);
			Assert.Equal(TimeSpan.FromSeconds(181.5), song.Duration);
			Assert.Equal(2, song.PlaylistTrack);
			Assert.Equal((1000L, "hash-s2"), (song.FileSize, song.FileHash));
			// With high quality, size and hash come from fileSize256 and fileHash256 instead.
			var highQualitySong = (BaseSubscriptionAudioMedia)highQuality[0].Items[1];
			Assert.Equal((2000L, "hash256-s2"), (highQualitySong.FileSize, highQualitySong.FileHash));
			Assert.True(Assert.IsType<UndownloadedSubscriptionAdvertisement>(standard[1].Items.Single()).IsAdvertisement);
		}

		[Fact]
		public async Task ASyncStoresThePlaylistsOnceAndSaysTheLibraryChanged()
		{
			using var host = new PlayerHost();
			host.Methods["getPlaylistsForPlayer"] = p => SubscriptionPlaylists;
			// Every download-URL request fails, so all three items stay undownloaded after the
			// sync.
			host.Methods["getDownloadableAudioURLForDevice"] = p => PlayerHost.Error(-32000, "Not now");
			var database = Database(host);
			var downloads = new AudioMediaDownloadService(NullLogger<AudioMediaDownloadService>.Instance, host, host.Settings, host.API, database, new NETStandardNetworkService());
			var downloadsRan = new TaskCompletionSource<bool>();
			// Awaited below, so the download run has finished before the second sync starts.
			downloads.DownloadsComplete += (s, e) => downloadsRan.TrySetResult(true);
			var library = new MediaLibraryService(NullLogger<MediaLibraryService>.Instance, host, host.Settings, host.API, database, new NETStandardPlatformService(), downloads);
			var changes = new List<MediaLibraryChangedEventArgs>();
			library.LibraryChanged += (s, e) => changes.Add(e);

			var first = await library.SyncPlaylistsAsync();
			await downloadsRan.Task.WaitAsync(TimeSpan.FromSeconds(10));
			// The same playlists again: nothing is written and LibraryChanged is not raised a
			// second time.
			var second = await library.SyncPlaylistsAsync();

			Assert.True(first.DatabaseWasModified);
			Assert.Equal(new[] { "TordaVel-11", "TordaVel-12" }, first.NewPlaylists.Select(p => p.Key));
			Assert.False(second.DatabaseWasModified);
			Assert.Single(changes);
			Assert.True(library.IsReady);
			Assert.Equal(host.Settings.DeviceID, (string)host.Calls.First(c => c.method == "getPlaylistsForPlayer").parameters["deviceUDID"]);
			var stored = (await database.GetPlaylistsAsync()).ToList();
			Assert.Equal(new[] { "Ads", "Morning" }, stored.Select(p => p.Name));
			var undownloaded = await database.GetUndownloadedMediaForPlaylistAsync((SubscriptionPlaylist)stored[1]);
			Assert.Equal(new[] { "s1.m4a", "s2.m4a" }, undownloaded.Select(i => i.ID));
			// The 3 counts both songs and the advert.
			Assert.Equal(3, library.GetUndownloadedItemCount());
			// The free space it tells the API of is that of the volume the folder is on, even one mounted inside another.
			Assert.Equal(new DriveInfo("/dev/shm").AvailableFreeSpace, await new NETStandardPlatformService().GetFreeStorageSpaceAsync("/dev/shm/tordaVel"));

			// This sync drops playlist 12 and s1 and retitles s2, so one playlist is stored,
			// holding one song with the new title.
			host.Methods["getPlaylistsForPlayer"] = p => new JArray(Playlist(11, "Morning", 2, false, Song("s2", "Coffee (Live)", "Ada", "Dawn", 2019, 124, "Jazz")));
			var third = await library.SyncPlaylistsAsync();

			Assert.True(third.DatabaseWasModified);
			stored = (await database.GetPlaylistsAsync()).ToList();
			Assert.Equal("Coffee (Live)", (await database.GetUndownloadedMediaForPlaylistAsync((SubscriptionPlaylist)stored.Single())).Single().Title);
		}

		[Fact]
		public async Task ItemsDownloadWithProgressAndOnlyAFileOfTheRightHashCountsAsDownloadedWhileAFailedOneIsSkipped()
		{
			// good is 5000 bytes and corrupt is 300 bytes.
			var good = Encoding.ASCII.GetBytes(new string('a', 5000));
			var corrupt = Encoding.ASCII.GetBytes(new string('b', 300));
			PlayerHost host = null;
			host = new PlayerHost(other: request => request.URL.AbsolutePath switch
			{
				"/files/s1.m4a" => (200, good),
				"/files/s2.m4a" => (200, corrupt),
				"/files/s4.m4a" => (200, good),
				_ => (404, new byte[0]),
			});
			using var _ = host;
			host.Methods["getDownloadableAudioURLForDevice"] = p => new Uri(host.Responder.BaseURL, "files/" + (string)p["audioMediaID"]).AbsoluteUri;
			var database = Database(host);
			var s1 = Song("s1", "Sunrise", "Ada", "Dawn", 2019, 92);
			// s1's hash is lowercase hex while s4's is uppercase; both are good's SHA-256 and both
			// files count as downloaded, so letter case does not matter.
			s1["fileHash"] = Convert.ToHexString(SHA256.HashData(good)).ToLowerInvariant();
			s1["fileSize"] = good.Length;
			var s2 = Song("s2", "Coffee", "Ada", "Dawn", 2019, 124);
			// s2 claims good's hash at corrupt's size, so the only mismatch in the file it gets is
			// the hash.
			s2["fileHash"] = Convert.ToHexString(SHA256.HashData(good));
			s2["fileSize"] = corrupt.Length;
			var s4 = Song("s4", "Dusk", "Bo", "Noon", 2020, 80);
			s4["fileHash"] = s2["fileHash"];
			s4["fileSize"] = good.Length;
			// s3 keeps the builder's size of 1000 bytes, and its file is answered with 404.
			host.Methods["getPlaylistsForPlayer"] = p => new JArray(Playlist(11, "Morning", 1, false, s1, s2, Song("s3", "Tea", "Bo", "Noon", 2020, 100), s4));
			await database.SaveSubscriptionPlaylistsAsync(await host.API.GetPlaylistsAsync("device-1", 0, false, CancellationToken.None));

			var downloads = new AudioMediaDownloadService(NullLogger<AudioMediaDownloadService>.Instance, host, host.Settings, host.API, database, new NETStandardNetworkService());
			var progress = new List<DownloadProgressEventArgs>();
			var pending = new List<DownloadsPendingEventArgs>();
			var complete = new TaskCompletionSource<bool>();
			downloads.DownloadProgressChanged += (s, e) => progress.Add(e);
			downloads.DownloadsPending += (s, e) => pending.Add(e);
			downloads.DownloadsComplete += (s, e) => complete.TrySetResult(true);
			// Start returns at once, and the run ends by raising DownloadsComplete.
			downloads.Start();
			await complete.Task.WaitAsync(TimeSpan.FromSeconds(10));

			Assert.Equal("TordaVel-11", pending.Single().Playlists.Single().Key);
			var last = progress.Last(p => p.MediaItem.ID == "s1.m4a");
			Assert.Equal((5000L, 5000L), (last.MediaItemProgress.Completed, last.MediaItemProgress.Total));
			// The playlist total is the sum of the sizes the API gave: 5000 + 300 + 1000 + 5000 =
			// 11300.
			Assert.Equal(11300L, last.PlaylistProgress.Total);
			var downloaded = (await database.GetAllDownloadedMediaAsync()).ToList();
			// Only the two files whose hash matched count; the corrupt and missing ones are
			// skipped and the run still completes.
			Assert.Equal(new[] { "s1.m4a", "s4.m4a" }, downloaded.Select(i => i.ID).OrderBy(id => id));
			Assert.Equal(good, File.ReadAllBytes(downloaded[0].URL.LocalPath));
			Assert.True(downloaded[0].IsPlayable);
			var playlist = (SubscriptionPlaylist)(await database.GetPlaylistsAsync()).Single();
			Assert.Equal(new[] { "s2.m4a", "s3.m4a" }, (await database.GetUndownloadedMediaForPlaylistAsync(playlist)).Select(i => i.ID));
			// Counts the playlist's downloaded items only: 2 of its 4.
			Assert.Equal(2, database.GetMediaCountForPlaylist(playlist));
			// No partial .part file is left in the media folder.
			Assert.Empty(Directory.GetFiles(host.MediaDirectory(), "*.part"));
			Assert.All(host.Calls.Where(c => c.method == "getDownloadableAudioURLForDevice"), c => Assert.Equal(host.Settings.DeviceID, (string)c.parameters["deviceUDID"]));
		}

		[Fact]
		public async Task DownloadsStartedAgainRightAfterAStopRunOnceTheStoppedRunHasEnded()
		{
			// requested signals that the server has received the file request; release holds the
			// answer back until the test lets it go.
			var requested = new SemaphoreSlim(0);
			var release = new ManualResetEventSlim();
			var audio = Encoding.ASCII.GetBytes("audio");
			PlayerHost host = null;
			host = new PlayerHost(other: request =>
			{
				requested.Release();
				release.Wait();
				return (200, audio);
			});
			using var _ = host;
			host.Methods["getDownloadableAudioURLForDevice"] = p => new Uri(host.Responder.BaseURL, "files/" + (string)p["audioMediaID"]).AbsoluteUri;
			var song = Song("s1", "Sunrise", "Ada", "Dawn", 2019, 92);
			song["fileHash"] = Convert.ToHexString(SHA256.HashData(audio));
			song["fileSize"] = audio.Length;
			host.Methods["getPlaylistsForPlayer"] = p => new JArray(Playlist(11, "Morning", 1, false, song));
			var database = Database(host);
			await database.SaveSubscriptionPlaylistsAsync(await host.API.GetPlaylistsAsync("device-1", 0, false, CancellationToken.None));
			var downloads = new AudioMediaDownloadService(NullLogger<AudioMediaDownloadService>.Instance, host, host.Settings, host.API, database, new NETStandardNetworkService());
			var complete = new TaskCompletionSource<bool>();
			downloads.DownloadsComplete += (s, e) => complete.TrySetResult(true);

			downloads.Start();
			await requested.WaitAsync(TimeSpan.FromSeconds(10));
			// Stop and Start come while the first run is blocked mid-download; the new run must
			// wait for the stopped one to end.
			downloads.Stop();
			downloads.Start();
			release.Set();
			await complete.Task.WaitAsync(TimeSpan.FromSeconds(10));

			// Exactly one downloaded record for s1 results from the two runs.
			Assert.Equal("s1.m4a", (await database.GetAllDownloadedMediaAsync()).Single().ID);
		}

		[Fact]
		public async Task TheLibrarysSongsAreFoundByArtistAlbumGenreBPMAndSearch()
		{
			using var host = new PlayerHost();
			var database = Database(host);
			host.Methods["getPlaylistsForPlayer"] = p => new JArray(
				Playlist(11, "Morning Jazz", 1, false, Song("s1", "Sunrise", "Ada", "Dawn", 2019, 92, "Jazz"), Song("s2", "Coffee", "Ada", "Dawn", 2019, 124, "Jazz", "Soul"), Song("s3", "Rain", "Ada", "Dusk", 2015, 0, "Soul")),
				Playlist(12, "Evening", 2, false, Song("s4", "Moonlight", "Bo", "Night", 2021, 70, "Pop"), Song("s5", "Stars", "Cy", "Night", 2021, 181, "Pop")),
				Playlist(13, "Ads", 3, true, Advert("promo_ad")));
			await database.SaveSubscriptionPlaylistsAsync(await host.API.GetPlaylistsAsync("device-1", 0, false, CancellationToken.None));
			// Writes a file for each item and marks it downloaded without the download service.
			foreach (var id in new[] { "s1.m4a", "s2.m4a", "s3.m4a", "s4.m4a", "s5.m4a", "promo_ad.m4a" })
			{
				File.WriteAllText(Path.Combine(host.MediaDirectory(), id), "audio");
				await database.SetMediaDownloadedAsync(id);
			}

			// Songs leave out the advert, which all media includes.
			Assert.Equal(5, (await database.GetAllDownloadedSongsAsync()).Count());
			Assert.Equal(6, (await database.GetAllDownloadedMediaAsync()).Count());
			// The arguments are artist, then album.
			Assert.Equal(new[] { "Sunrise", "Coffee" }.OrderBy(t => t), (await database.GetSongsAsync("Ada", "Dawn")).Select(s => s.Title).OrderBy(t => t));
			// With a null album and a genre, the result is Ada's songs tagged Soul across both her
			// albums.
			Assert.Equal(new[] { "Coffee", "Rain" }, (await database.GetSongsAsync("Ada", null, "Soul")).Select(s => s.Title).OrderBy(t => t));
			// Each album is listed once, so Night's two songs make one entry.
			Assert.Equal(new[] { "Dawn", "Dusk", "Night" }, (await database.GetAllAlbumsAsync()).Select(a => a.Title));
			// This order differs from the title order of all albums above.
			Assert.Equal(new[] { "Dusk", "Dawn" }, (await database.GetAlbumsForArtistsAsync(new[] { new Artist("Ada") })).Select(a => a.Title));
			Assert.Equal(new[] { "Jazz", "Pop", "Soul" }, (await database.GetAllGenresAsync()).Select(g => g.Name));
			// Found by name regardless of case.
			var soul = await database.GetGenreByNameAsync("soul");
			Assert.Equal(new[] { "Ada" }, (await database.GetArtistsForGenreAsync(soul)).Select(a => a.Name));
			Assert.Equal(new[] { "Dawn", "Dusk" }, (await database.GetAlbumsForGenreAsync(soul)).Select(a => a.Title));
			Assert.Equal(2, (await database.GetSongsForGenreAsync(soul)).Count());
			// s3 has a BPM of 0 and is left out.
			Assert.Equal(new[] { 70, 92, 124, 181 }, (await database.GetSongsWithBPMAsync()).Select(s => s.BeatsPerMinute).OrderBy(b => b));
			// Search matches anywhere in the text regardless of case: "b" finds only Bo, and "USK"
			// finds Dusk.
			Assert.Equal(new[] { "Bo" }, (await database.SearchArtistsAsync("b")).Select(a => a.Name));
			Assert.Equal(new[] { "Dusk" }, (await database.SearchAlbumsAsync("USK")).Select(a => a.Title));
			Assert.Equal(new[] { "Moonlight" }, (await database.SearchSongsAsync("moon")).Select(s => s.Title));
			Assert.Equal(new[] { "Morning Jazz" }, (await database.SearchPlaylistsAsync("jazz")).Select(p => p.Name));
			// The advertisements playlist is not found, though its name contains "ads".
			Assert.Empty(await database.SearchPlaylistsAsync("ads"));
		}
	}
}
