/*
 * Tests the rules playback follows, each on its own object. These cover when an ActiveSchedule
 * made from an API schedule is active and which timeblock applies, and how VolumeRampManager
 * shapes volume over a track. They also check that CSCorePlayer loads and plays a WAV file written
 * on the spot, and that PlaybackPositionTracker passes on a player's position. Schedule times are
 * built from DateTime.Today in local time, so they hold on any day the tests run.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging.Abstractions;
using tordaVel.Player;
using tordaVel.Player.Audio;
using tordaVel.Player.Services;
using Xunit;
using APISchedule = tordaVel.API.Models.ActiveSchedule;
using ActiveSchedule = tordaVel.Player.Models.ActiveSchedule;

namespace tordaVel.Tests.Player
{
	/// <summary>
	/// The rules playback follows: the weekly schedule and its timeblocks, loading audio, volume ramps, and position tracking.
	/// </summary>
	public class PlaybackRulesTests
	{
		static readonly DateTime Today = DateTime.Today;

		static ActiveSchedule Schedule()
		{
			var schedule = new APISchedule();
			// Today is open from 9 to 17, with one timeblock from 9 to 11 that plays s1.m4a.
			var today = new APISchedule.Item(Today.DayOfWeek, TimeSpan.FromHours(9), TimeSpan.FromHours(17))
			{
				TimeblockItems = new[] { new APISchedule.TimeblockItem(Today.DayOfWeek, TimeSpan.FromHours(9), TimeSpan.FromHours(11)) { Songs = new[] { "s1.m4a" } } }
			};
			schedule.Items.Add(today);
			// Yesterday's hours run from 22 past midnight to 2, so they cover today's first two
			// hours.
			schedule.Items.Add(new APISchedule.Item(Today.AddDays(-1).DayOfWeek, TimeSpan.FromHours(22), TimeSpan.FromHours(2)));
			return new ActiveSchedule(schedule);
		}

		[Fact]
		public void TheScheduleIsActiveInItsHoursOfTheDayIncludingThoseRunningOverFromYesterday()
		{
			var schedule = Schedule();

			// Open at 10 and at 1 (yesterday's run-over), closed at 18 and 3. A week later the
			// same weekday matches again, while tomorrow, which has no hours, is closed at 23.
			Assert.True(schedule.IsActive(Today.AddHours(10)));
			Assert.False(schedule.IsActive(Today.AddHours(18)));
			Assert.True(schedule.IsActive(Today.AddHours(1)));
			Assert.False(schedule.IsActive(Today.AddHours(3)));
			Assert.True(schedule.IsActive(Today.AddDays(7).AddHours(10)));
			Assert.False(schedule.IsActive(Today.AddDays(1).AddHours(23)));
		}

		[Fact]
		public void TheActiveTimeblockIsTheOneTheTimeFallsInForTheStoresTimeZone()
		{
			var schedule = Schedule();

			// The timeblock ends today at 11. Noon is within opening hours but after the
			// timeblock, so it gives none.
			var active = schedule.GetActiveTimeblock(Today.AddHours(10), TimeZoneInfo.Local.Id);
			Assert.Equal(TimeSpan.FromHours(9), active.Value.Timeblock.From);
			Assert.Equal(new[] { "s1.m4a" }, active.Value.Timeblock.Songs);
			Assert.Equal(new DateTimeOffset(Today.AddHours(11)), active.Value.TimeblockEnd);
			Assert.Null(schedule.GetActiveTimeblock(Today.AddHours(12), TimeZoneInfo.Local.Id));
			Assert.Equal(new DateTimeOffset(Today.AddDays(7).AddHours(11)), schedule.GetActiveTimeblock(Today.AddDays(7).AddHours(10), TimeZoneInfo.Local.Id).Value.TimeblockEnd);
			// A time zone ID that does not exist still gives the ten o'clock timeblock.
			Assert.NotNull(schedule.GetActiveTimeblock(Today.AddHours(10), "Nowhere/Atlantis"));

			// Ten in the morning in Tokyo is in the timeblock there, and, where the device's clock is elsewhere, not at home.
			var tenInTokyo = new DateTimeOffset(Today.Year, Today.Month, Today.Day, 10, 0, 0, TimeSpan.FromHours(9));
			Assert.NotNull(schedule.GetActiveTimeblock(tenInTokyo, "Asia/Tokyo"));
			// Skipped where local time is already nine hours ahead of UTC, since ten in Tokyo
			// would then be ten locally too.
			if (TimeZoneInfo.Local.GetUtcOffset(DateTime.UtcNow) != TimeSpan.FromHours(9))
				Assert.Null(schedule.GetActiveTimeblock(tenInTokyo, TimeZoneInfo.Local.Id));
		}

		[Fact]
		public void VolumeRampsFadeInHoldAndFadeOut()
		{
			// Full volume is 0.8, with a 2 s fade in and a 3 s fade out. The player's 10 s
			// duration, not the 12 s estimate, puts the fade out from 7 to 10.
			var ramps = new VolumeRampManager(0.8f, fadeInDuration: 2, fadeOutDuration: 3, playerCalculatedTrackDuration: 10, estimatedTrackDuration: 12);

			Assert.Equal(0f, ramps.VolumeAtPosition(0), 3);
			// The fade in is linear: at 1 s of 2, half of 0.8.
			Assert.Equal(0.4f, ramps.VolumeAtPosition(1), 3);
			Assert.Equal(0.8f, ramps.VolumeAtPosition(5), 3);
			// 8.5 s is halfway through the fade from 7 to 10, so again 0.4.
			Assert.Equal(0.4f, ramps.VolumeAtPosition(8.5), 3);
			Assert.False(ramps.IsFadingOut(5));
			Assert.True(ramps.IsFadingOut(8));

			// Rebind moves the end to 20 s, so the fade out now starts at 17.
			ramps.Rebind(20);
			Assert.False(ramps.IsFadingOut(8));
			Assert.True(ramps.IsFadingOut(18));

			// With no fades and a player duration of 0, the volume stays at 0.5 near the 12 s
			// estimate and never counts as fading.
			var steady = new VolumeRampManager(0.5f, 0, 0, playerCalculatedTrackDuration: 0, estimatedTrackDuration: 12);
			Assert.Equal(0.5f, steady.VolumeAtPosition(11), 3);
			Assert.False(steady.IsFadingOut(11.9));
		}

		/// <summary>
		/// A player that always reports playing, whose Position is whatever the test sets.
		/// </summary>
		class Player : IAudioPlayer
		{
			public TimeSpan Position { get; set; }
			public bool IsPlaying => true;
			public TimeSpan Duration => TimeSpan.FromMinutes(3);
			public bool IsFadingOut => false;
			public bool CompressorEnabled { get; set; }
			public void LoadAudio(string audioURL) { }
			public void ApplyVolumeRamps(float defaultVolume, TimeSpan fadeInDuration, TimeSpan fadeOutDuration, TimeSpan estimatedAudioDuration) { }
			public void Play() { }
			public void Pause() { }
			public Tuple<float, float> GetCompressorSettingValueRange(CompressorSetting setting) => null;
			public float GetCompressorSettingDefaultValue(CompressorSetting setting) => 0;
			public float GetCompressorSettingValue(CompressorSetting setting) => 0;
			public void ApplyCompressorSettingValue(CompressorSetting setting, float value) { }
			public event EventHandler<PositionChangedEventArgs> PositionChanged;
			public event EventHandler TrackCompleted;
			public event EventHandler<ErrorEventArgs> PlaybackFailed;
			public void Dispose() { }
		}

		[Fact]
		public void ThePlayerLoadsAudioByItsFileURLAndPlaysIt()
		{
			var path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), $"tordaVel-{Guid.NewGuid()}.wav");
			// 16000 zero bytes of 8-bit mono at 8000 samples a second last 2 seconds.
			var samples = new byte[8000 * 2];
			using (var wav = new System.IO.BinaryWriter(System.IO.File.Create(path)))
			{
				// A 44-byte PCM header. The RIFF size is the 36 header bytes after that field plus
				// the data, and the fmt chunk is 16 bytes. It gives format 1, one channel, 8000
				// Hz, 8000 bytes a second, 1-byte frames and 8 bits a sample.
				wav.Write("RIFF"u8); wav.Write(36 + samples.Length); wav.Write("WAVEfmt "u8); wav.Write(16);
				wav.Write((short)1); wav.Write((short)1); wav.Write(8000); wav.Write(8000); wav.Write((short)1); wav.Write((short)8);
				wav.Write("data"u8); wav.Write(samples.Length); wav.Write(samples);
			}
			using var player = new CSCorePlayer(NullLogger<CSCorePlayer>.Instance, new CSCoreAudioIOService(NullLogger<CSCoreAudioIOService>.Instance));

			// The player takes a file URL, not a plain path.
			player.LoadAudio(new Uri(path).AbsoluteUri);
			player.Play();

			// Checked to one decimal place against the 2 seconds the header describes.
			Assert.Equal(2, player.Duration.TotalSeconds, 1);
			Assert.True(player.IsPlaying);
			System.IO.File.Delete(path);
		}

		[Fact]
		public async Task ThePositionTrackerReportsThePlayersPositionAsItGoes()
		{
			var player = new Player { Position = TimeSpan.FromSeconds(42) };
			var reported = new TaskCompletionSource<(object sender, TimeSpan position)>();
			using var tracker = new PlaybackPositionTracker(player, 20);
			tracker.PositionChanged += (sender, e) => reported.TrySetResult((sender, e.Position));

			// The first report is enough; the five-second wait fails the test if none comes.
			var (source, position) = await reported.Task.WaitAsync(TimeSpan.FromSeconds(5));

			// The event names the player, not the tracker, as its sender.
			Assert.Same(player, source);
			Assert.Equal(TimeSpan.FromSeconds(42), position);
		}
	}
}
