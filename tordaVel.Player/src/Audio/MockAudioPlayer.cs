/*
 * Simulates playback without sound. A 25 ms timer, running from construction, advances Position
 * while playing and raises PositionChanged, then TrackCompleted once Position reaches the duration
 * read from the file's tags. Compressor settings live in a dictionary, ranges and defaults are all
 * zero, and volume ramps only feed IsFadingOut. LoadAudio throws on every second call across all
 * instances.
 */
using tordaVel.Player.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace tordaVel.Player.Audio
{
    public class MockAudioPlayer : IAudioPlayer
    {
        bool isPlaying = false;
        TimeSpan duration;
        VolumeRampManager volumeRampManager;

        const int timerPeriod = 25;
        Timer timer;
        DateTimeOffset? playbackStarted;
        Uri audioURL;

        public MockAudioPlayer()
        {
            // Ticks start 25 ms after construction and continue whatever the play state;
            // HandleTimerCallback ignores them while paused.
            timer = new Timer(HandleTimerCallback, null, timerPeriod, timerPeriod);
        }

        #region IAudioPlayer properties

        public bool IsPlaying => isPlaying;

        public TimeSpan Position { get; set; }

        public TimeSpan Duration => duration;

        public bool IsFadingOut => volumeRampManager?.IsFadingOut(Position.TotalSeconds) ?? false;

        public bool CompressorEnabled { get; set; }

        #endregion

        #region IAudioPlayer events

        public event EventHandler<PositionChangedEventArgs> PositionChanged;

        public event EventHandler TrackCompleted;

        public event EventHandler<ErrorEventArgs> PlaybackFailed;

        #endregion

        /// <summary>
        /// Every CompressorSetting starts with an entry, so GetCompressorSettingValue finds a key
        /// for each of these five.
        /// </summary>
        readonly Dictionary<CompressorSetting, float> compressorSettings = new Dictionary<CompressorSetting, float>
        {
            // Just placeholder values.
            [CompressorSetting.Attack] = 0,
            [CompressorSetting.Release] = 0,
            [CompressorSetting.Threshold] = 0,
            [CompressorSetting.Ratio] = 0,
            [CompressorSetting.OutputGain] = 0
        };
        
        #region IAudioPlayer methods

        public void ApplyVolumeRamps(float defaultVolume, TimeSpan fadeInDuration, TimeSpan fadeOutDuration, TimeSpan estimatedAudioDuration)
        {
            volumeRampManager = new VolumeRampManager(defaultVolume, fadeInDuration.TotalSeconds, fadeOutDuration.TotalSeconds,
                                                      playerCalculatedTrackDuration: this.Duration.TotalSeconds,
                                                      estimatedTrackDuration: estimatedAudioDuration.TotalSeconds);
        }

        public void ApplyCompressorSettingValue(CompressorSetting setting, float value)
        {
            compressorSettings[setting] = value;
        }

        public float GetCompressorSettingDefaultValue(CompressorSetting setting)
        {
            // Just placeholder values.
            return 0;
        }

        public float GetCompressorSettingValue(CompressorSetting setting)
        {
            return compressorSettings[setting];
        }

        public Tuple<float, float> GetCompressorSettingValueRange(CompressorSetting setting)
        {
            // Still just placeholder values.
            return new Tuple<float, float>(0,0);
        }

        public void LoadAudio(string audioURL)
        {
            // playCount is static and post-incremented, starting at 1. The first call sees 1 and
            // loads, the second sees 2 and throws, and the third loads again, counting calls on
            // every instance.
            if ((playCount++) % 2 == 0) throw new NullReferenceException();
            this.audioURL = new Uri(audioURL);
            // Duration comes from the file's tag metadata via TagLib, so the file must exist but
            // no audio is decoded.
            using (var trackFile = TagLib.File.Create(this.audioURL.LocalPath))
                duration = trackFile.Properties.Duration;
        }

        public void Pause() => isPlaying = false;

        public void Play()
        {
            if (!playbackStarted.HasValue) playbackStarted = DateTimeOffset.Now;
            isPlaying = true;
        }
        #endregion

        void HandleTimerCallback(object state)
        {
            if (IsPlaying)
            {
                // For a file with exactly this name, Position stops advancing once past five
                // seconds, so such a track never completes unless it is shorter.
                if (Position > TimeSpan.FromSeconds(5) && Path.GetFileName(audioURL.LocalPath) == "c5c772be-e032-4ab5-a555-8e98121aafd8.m4a") return;

                // Position is simulated time, moving 25 ms per tick. A value set from outside is
                // continued from, which acts as a seek.
                Position += TimeSpan.FromMilliseconds(timerPeriod);

                PositionChanged?.Invoke(this, new PositionChangedEventArgs(Position));
                // The timer is disposed and nulled before TrackCompleted, so the event fires once
                // and a later Play does not restart ticking.
                if (Position >= Duration)
                {
                    timer?.Dispose();
                    timer = null;
                    TrackCompleted?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public void Dispose()
        {
            timer?.Dispose();
            timer = null;
        }

        static int playCount = 1;
    }
}
