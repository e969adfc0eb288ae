/*
 * Copies any IAudioMedia into a plain serializable object, so a playlist can be stored without
 * holding the live media types. Values are taken once, in the constructor. IsPlayable is not
 * stored but checked on each read: ipod-library URLs always count as playable, and others only
 * while a file exists at the local path.
 */
using System;
using System.IO;

namespace tordaVel.Player.Models
{
    [Serializable]
    class SerializableAudioMedia : IAudioMedia
    {
        public SerializableAudioMedia(IAudioMedia sourceMedia)
        {
            ID = sourceMedia.ID;
            URL = sourceMedia.URL;
            Title = sourceMedia.Title;
            PlaylistTrack = sourceMedia.PlaylistTrack;
            VolumeOffset = sourceMedia.VolumeOffset;
            AdjustedVolume = sourceMedia.AdjustedVolume;
            Duration = sourceMedia.Duration;
            IsAdvertisement = sourceMedia.IsAdvertisement;
        }

        /// <summary>
        /// Example output: "[SerializableAudioMedia: 'Intro']".
        /// </summary>
        public override string ToString()
        {
            return $"[{GetType().Name}: '{Title}']";
        }

        #region Props
        public string ID { get; set; }
        public Uri URL { get; set; }
        public string Title { get; set; }
        public int PlaylistTrack { get; set; }
        public float VolumeOffset { get; set; }
        public float AdjustedVolume { get; set; }
        public TimeSpan Duration { get; set; }
        /// <summary>
        /// A null URL passes null to File.Exists, which returns false, so the item is not playable.
        /// </summary>
        public bool IsPlayable => (URL?.Scheme == "ipod-library" ? true : File.Exists(URL?.LocalPath));
        public bool IsAdvertisement { get; set; }        
        #endregion
    }
}
