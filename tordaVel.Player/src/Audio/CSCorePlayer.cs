/*
 * Plays one local audio file through CSCore. LoadAudio builds a decoder, wraps it in a DMO
 * compressor, and hands that chain to a sound-out made by the platform audio service. Play then
 * starts a PlaybackPositionTracker, whose ticks drive the volume ramps and the public
 * PositionChanged event. Ramp volumes come from the VolumeRampManager built by ApplyVolumeRamps,
 * and are written to soundOut.Volume only when they change. Most members dereference soundOut or
 * renderedWaveSource, so LoadAudio must run before them.
 */
using CSCore;
using CSCore.Codecs;
using CSCore.Codecs.AAC;
using CSCore.Codecs.MP3;
using CSCore.DMO.Effects;
using CSCore.SoundOut;
using Microsoft.Extensions.Logging;
using tordaVel.Player.Models;
using tordaVel.Player.Services;
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace tordaVel.Player.Audio
{
    public class CSCorePlayer : IAudioPlayer
    {
        /// <summary>
        /// Created in LoadAudio and null until then, so IsPlaying, Play, Pause and ApplyVolumeRamps
        /// all need LoadAudio first.
        /// </summary>
        ISoundOut soundOut;
        /// <summary>
        /// These are the decoder output, the compressor wrapping it, and the source actually
        /// played. renderedWaveSource is the same object as compressedWaveSource, so Dispose
        /// releases only the first two.
        /// </summary>
        IWaveSource rawWaveSource;
        DmoCompressorEffect compressedWaveSource;
        IWaveSource renderedWaveSource;
        /// <summary>
        /// Null until ApplyVolumeRamps runs; while it is null, ProcessVolumeRamps and IsFadingOut
        /// do nothing.
        /// </summary>
        VolumeRampManager volumeRampManager;
        PlaybackPositionTracker positionTracker;

        /// <summary>
        /// Starts at zero so the first ramp pass after loading sees a changed, non-zero length and
        /// rebinds the ramps to it.
        /// </summary>
        TimeSpan lastDuration = TimeSpan.Zero;
        /// <summary>
        /// Starts at float.Epsilon rather than 0, so a first computed volume of 0 still counts as a
        /// change and is written to soundOut.
        /// </summary>
        float lastVolume = float.Epsilon;

        public CSCorePlayer(ILogger<CSCorePlayer> log, IAudioIOService audioIO)
        {
            Log = log;
            // The cast ties this player to the CSCore implementation of the audio service, whose
            // CreateSoundOut LoadAudio uses.
            AudioIO = (CSCoreAudioIOService)audioIO;   // Will throw if platform service's not been injected.
        }

        ILogger Log { get; }

        CSCoreAudioIOService AudioIO { get; }

        /// <summary>
        /// Runs on each tracker tick. It first rebinds the ramps if the reported length has
        /// changed, then writes the volume for the current position only if it differs from the
        /// last one written.
        /// </summary>
        void ProcessVolumeRamps(TimeSpan position)
        {
            if (volumeRampManager != null)
            {
                // This block inside the 'if' is needed because of changes to track duration that can't/shouldn't be anticipated via events.
                // There's probably a better way.
                TimeSpan currentDuration = this.Duration;
                if (currentDuration != lastDuration)
                {
                    volumeRampManager.Rebind(currentDuration.TotalSeconds);
                    lastDuration = currentDuration;
                }

                var volume = volumeRampManager.VolumeAtPosition(position.TotalSeconds);
                if (volume != lastVolume)
                {
                    // As per the CSCore API, the soundOut.Volume value can be anywhere from 0 to 1.
                    soundOut.Volume = volume;
                    lastVolume = volume;
                }
            }
        }

        /// <summary>
        /// Tracker ticks arrive on a timer thread, every 500 ms by default. The ramp volume is
        /// applied synchronously before subscribers hear of the new position.
        /// </summary>
        void OnPositionChanged(object sender, PositionChangedEventArgs e)
        {
            ProcessVolumeRamps(Position);
            Task.Run(() => PositionChanged?.Invoke(this, e));    // Non-blocking on the timer's thread, executing on the thread pool.
        }

        /// <summary>
        /// A stop with an error becomes PlaybackFailed carrying the exception and its message; any
        /// other stop is reported as TrackCompleted with null event args.
        /// </summary>
        void OnSoundOutStopped(object sender, PlaybackStoppedEventArgs e)
        {
            if (e.HasError)
                Task.Run(() => PlaybackFailed?.Invoke(this, new ErrorEventArgs(e.Exception.Message, e.Exception)));
            else
                Task.Run(() => TrackCompleted?.Invoke(this, null));   // Non-blocking on CSCore's internal playback thread, executing on the thread pool.
        }

        #region IAudioPlayer properties

        public bool IsPlaying => soundOut.PlaybackState == CSCore.SoundOut.PlaybackState.Playing;

        public TimeSpan Position
        {
            // Both accessors tolerate an unloaded player: the getter falls back to zero and the
            // setter does nothing.
            get => renderedWaveSource?.GetPosition() ?? TimeSpan.Zero;
            set => renderedWaveSource?.SetPosition(value);
        }

        /// <summary>
        /// Unlike Position, this dereferences the source directly, so it throws before LoadAudio;
        /// ApplyVolumeRamps and every ramp pass read it.
        /// </summary>
        public TimeSpan Duration => renderedWaveSource.GetLength();

        /// <summary>
        /// True only while the position lies inside a falling segment; false when no ramps have
        /// been applied.
        /// </summary>
        public bool IsFadingOut => volumeRampManager?.IsFadingOut(Position.TotalSeconds) ?? false;

        public bool CompressorEnabled
        {
            // Toggles the compressor stage without rebuilding the chain. Before LoadAudio, it
            // reads false and ignores writes.
            get => compressedWaveSource?.IsEnabled ?? false;
            set { if (compressedWaveSource != null) compressedWaveSource.IsEnabled = value; }
        }

        #endregion

        #region IAudioPlayer methods

        /// <summary>
        /// Expects an absolute URI, since only its LocalPath is used to open the file. M4A and MP3
        /// get explicit decoders chosen by IAudioMediaExtensions.GetFormat; everything else goes to
        /// the codec factory.
        /// </summary>
        public void LoadAudio(string audioURL)
        {
            var uri = new Uri(audioURL);
            var path = uri.LocalPath;

            switch (IAudioMediaExtensions.GetFormat(path))
            {
                case AudioContainerFormat.M4A: rawWaveSource = new AacDecoder(File.OpenRead(path)); break;
                case AudioContainerFormat.MP3: rawWaveSource = new DmoMp3Decoder(File.OpenRead(path)); break;
                default: rawWaveSource = CodecFactory.Instance.GetCodec(path); break;
            }

            // A null codec from the factory ends loading here, before any sound-out is created.
            if (rawWaveSource == null) throw new Exception($"Couldn't load codec for file at URL {audioURL}.");

            compressedWaveSource = new DmoCompressorEffect(rawWaveSource);
            if (compressedWaveSource == null) throw new Exception("Couldn't load compressor.");

            renderedWaveSource = compressedWaveSource;
            // The sound-out plays the compressor output, so compressor changes affect playback.
            // The Stopped subscription turns end of track or failure into events.
            soundOut = AudioIO.CreateSoundOut(renderedWaveSource);
            soundOut.Stopped += OnSoundOutStopped;
        }

        /// <summary>
        /// Needs LoadAudio first, because it reads the player's computed length and touches
        /// soundOut. The manager uses the estimated duration only when that length is not positive.
        /// </summary>
        public void ApplyVolumeRamps(float defaultVolume, TimeSpan fadeInDuration, TimeSpan fadeOutDuration, TimeSpan estimatedAudioDuration)
        {
            volumeRampManager = new VolumeRampManager(defaultVolume, fadeInDuration.TotalSeconds, fadeOutDuration.TotalSeconds,
                                                      playerCalculatedTrackDuration: this.Duration.TotalSeconds,
                                                      estimatedTrackDuration: estimatedAudioDuration.TotalSeconds);
            // The volume is set to 0 whether or not a fade-in was requested. The first tracker
            // tick, 500 ms after Play by default, replaces it with the ramp value.
            if (Position.TotalSeconds <= 0)     // At this point, if the volume ramp manager has been got ready, fade in will be in effect at the start of playback, so set the volume levels accordingly.
                soundOut.Volume = 0;
        }

        public void Play()
        {
            Log.Info("Play() called.");
            soundOut.Play();
            // The tracker is created on the first Play only and keeps ticking through later
            // pauses; only Dispose stops it.
            if (positionTracker == null)        // Starting tracking here with system timer.
            {
                positionTracker = new PlaybackPositionTracker(this);
                positionTracker.PositionChanged += OnPositionChanged;
            }
        }

        public void Pause() => soundOut.Pause();

        /// <summary>
        /// Pairs are read by CompressorSettingConverter, which maps Item1 to 0 and Item2 to 1. For
        /// Threshold, that puts 0 at the bottom of the app scale and -60 at the top.
        /// </summary>
        public Tuple<float, float> GetCompressorSettingValueRange(CompressorSetting setting)
        {
            switch (setting)
            {
                case CompressorSetting.Threshold: return new Tuple<float, float>(0, -60);
                case CompressorSetting.Ratio: return new Tuple<float, float>(1, 100);
                case CompressorSetting.Attack: return new Tuple<float, float>(0.00001f, 0.5f);   // 0.00001 seconds = 0.01 ms, 0.5 seconds = 500 ms.
                case CompressorSetting.Release: return new Tuple<float, float>(0.05f, 3);   // 50ms to 3s
                case CompressorSetting.OutputGain: return new Tuple<float, float>(-60, 60);
                default: throw new InvalidOperationException($"{nameof(CompressorSetting)} value {(int)setting} not supported.");
            }
        }

        /// <summary>
        /// Defaults are in app units. Attack and release are seconds, so 0.2 becomes 200 ms when
        /// applied through ApplyCompressorSettingValue.
        /// </summary>
        public float GetCompressorSettingDefaultValue(CompressorSetting setting)
        {
            switch (setting)
            {
                case CompressorSetting.Threshold: return -20;
                case CompressorSetting.Ratio: return 3;
                case CompressorSetting.Attack: return 0.01f;   // 0.01 seconds = 10 ms, 0.5 seconds = 500 ms.
                case CompressorSetting.Release: return 0.2f;   // 50ms to 3s
                case CompressorSetting.OutputGain: return 0;
                default: throw new InvalidOperationException($"{nameof(CompressorSetting)} value {(int)setting} not supported.");
            }
        }

        /// <summary>
        /// Dereferences the compressor without a null check, so it needs LoadAudio first. A native
        /// 10 ms attack reads here as 0.01.
        /// </summary>
        public float GetCompressorSettingValue(CompressorSetting setting)
        {
            switch (setting)
            {
                case CompressorSetting.Threshold: return compressedWaveSource.Threshold;
                case CompressorSetting.Ratio: return compressedWaveSource.Ratio;
                case CompressorSetting.Attack: return compressedWaveSource.Attack / 1000;      // CSCore uses ms for these in DmoCompressorEffect. The app uses seconds as I get it from the back end.
                case CompressorSetting.Release: return compressedWaveSource.Release / 1000;
                case CompressorSetting.OutputGain: return compressedWaveSource.Gain;
                default: throw new InvalidOperationException($"{nameof(CompressorSetting)} value {(int)setting} not supported.");
            }
        }

        /// <summary>
        /// Before LoadAudio, and for an unrecognised setting, the value is dropped silently; the
        /// getters throw for an unrecognised setting instead.
        /// </summary>
        public void ApplyCompressorSettingValue(CompressorSetting setting, float value)
        {
            if (compressedWaveSource == null) return;
            switch (setting)
            {
                case CompressorSetting.Threshold: compressedWaveSource.Threshold = value; break;
                case CompressorSetting.Ratio: compressedWaveSource.Ratio = value; break;
                case CompressorSetting.Attack: compressedWaveSource.Attack = value * 1000; break;   // CSCore uses ms for these in DmoCompressorEffect. The app uses seconds as I get it from the back end.
                case CompressorSetting.Release: compressedWaveSource.Release = value * 1000; break;
                case CompressorSetting.OutputGain: compressedWaveSource.Gain = value; break;
                default: break;
            }
        }

        #endregion

        #region IAudioPlayer events

        /// <summary>
        /// These events are raised through Task.Run, so handlers run on the thread pool and may run
        /// concurrently with each other.
        /// </summary>
        public event EventHandler<PositionChangedEventArgs> PositionChanged;

        public event EventHandler TrackCompleted;

        public event EventHandler<ErrorEventArgs> PlaybackFailed;

        #endregion

        #region IDisposable Support
        private bool disposedValue = false;

        /// <summary>
        /// Tears down in dependency order: first the tracker, so no tick reaches a stopped
        /// sound-out, then the sound-out, then the compressor, and last the decoder it wraps. A
        /// second call does nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    if (positionTracker != null)
                    {
                        positionTracker.PositionChanged -= OnPositionChanged;
                        positionTracker.Dispose();
                    }
                    if (soundOut != null)
                    {
                        // Unsubscribing before Stop keeps this teardown from being reported as
                        // TrackCompleted.
                        soundOut.Stopped -= OnSoundOutStopped;
                        soundOut.Stop();
                        soundOut.Dispose();
                    }
                    if (compressedWaveSource != null)
                    {
                        compressedWaveSource.Dispose();
                        compressedWaveSource = null;
                    }
                    if (rawWaveSource != null)
                    {
                        rawWaveSource.Dispose();
                        rawWaveSource = null;
                    }
                }
                disposedValue = true;
            }
        }

        public void Dispose() => Dispose(true);

        #endregion
    }
}
