/*
 * Defines the playback contract shared by the CSCore player and the mock. Callers load a track,
 * play or pause it, seek through Position, shape volume with fade ramps and tune a compressor.
 * Progress, completion and failure are reported through events.
 */
using System;
using System.IO;

namespace tordaVel.Player.Audio
{
    public interface IAudioPlayer : IDisposable
    {
        #region Properties, shared unless specified as write only

        bool IsPlaying { get; }

        TimeSpan Position { get; set; }

        TimeSpan Duration { get; }

        bool IsFadingOut { get; }

        bool CompressorEnabled { get; set; }

        #endregion

        #region Methods

        void LoadAudio(string audioURL);

        /// <summary>
        /// Both implementations pass the estimated duration to VolumeRampManager, which falls back
        /// on it when the player's own length is not positive.
        /// </summary>
        void ApplyVolumeRamps(float defaultVolume, TimeSpan fadeInDuration, TimeSpan fadeOutDuration, TimeSpan estimatedAudioDuration);

        void Play();

        void Pause();

        Tuple<float, float> GetCompressorSettingValueRange(CompressorSetting setting);

        float GetCompressorSettingDefaultValue(CompressorSetting setting);

        float GetCompressorSettingValue(CompressorSetting setting);

        void ApplyCompressorSettingValue(CompressorSetting setting, float value);

        #endregion

        #region Events

        event EventHandler<PositionChangedEventArgs> PositionChanged;

        event EventHandler TrackCompleted;

        event EventHandler<ErrorEventArgs> PlaybackFailed;

        #endregion
    }
}
