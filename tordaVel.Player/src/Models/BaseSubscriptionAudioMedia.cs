using System;
using System.IO;

namespace tordaVel.Player.Models
{
    /// <summary>
    /// Base class for media items downloaded from a subscription
    /// or contained in a <see cref="SubscriptionPlaylist"/>.
    /// </summary>
    public abstract class BaseSubscriptionAudioMedia : IAudioMedia
    {
        #region Computed Properties
        /// <summary>
        /// Size of the file in bytes, or 0 when not specified in the
        /// subscription (i.e. no improving playback progress estimation etc.
        /// from HTTP content headers).
        /// </summary>
        public long FileSize { get; set; }

        /// <summary>
        /// 256-bit SHA2 hash of the file, or <c>null</c> when not specified in the
        /// subscription, for verification purposes.
        /// </summary>
        public string FileHash { get; set; }
        #endregion


        #region Methods
        /// <summary>
        /// See <see cref="IAudioMedia.UpdateMetadataFromMedia(IAudioMedia)"/>.
        /// </summary>
        public bool UpdateMetadataFromMedia(IAudioMedia media)
        {
            // Returns true only when at least one value was copied. A null argument changes
            // nothing and returns false.
            bool modified = false;
            if (media != null)
            {
                var song = this as ISong;
                var otherSong = media as ISong;
                // Song-only fields are synced only when both sides are ISong. Title, Duration and
                // VolumeOffset are synced for any media.
                bool isSong = song != null && otherSong != null;

                if (Title != media.Title)
                {
                    Title = media.Title;
                    modified = true;
                }

                if (isSong && song.Artist != otherSong.Artist)
                {
                    song.Artist = otherSong.Artist;
                    modified = true;
                }

                if (isSong && song.Album != otherSong.Album)
                {
                    song.Album = otherSong.Album;
                    modified = true;
                }

                if (Duration != media.Duration)
                {
                    Duration = media.Duration;
                    modified = true;
                }

                if (isSong && song.Year != otherSong.Year)
                {
                    song.Year = otherSong.Year;
                    modified = true;
                }

                if (isSong && song.AlbumTrack != otherSong.AlbumTrack)
                {
                    song.AlbumTrack = otherSong.AlbumTrack;
                    modified = true;
                }

                if (VolumeOffset != media.VolumeOffset)
                {
                    VolumeOffset = media.VolumeOffset;
                    modified = true;
                }

                if (isSong && song.Composers != otherSong.Composers)
                {
                    song.Composers = otherSong.Composers;
                    modified = true;
                }

                if (isSong && song.BeatsPerMinute != otherSong.BeatsPerMinute)
                {
                    song.BeatsPerMinute = otherSong.BeatsPerMinute;
                    modified = true;
                }

                if (isSong && song.IsCompilation != otherSong.IsCompilation)
                {
                    song.IsCompilation = otherSong.IsCompilation;
                    modified = true;
                }

                // FileSize and FileHash are copied only from another BaseSubscriptionAudioMedia.
                // Other media leave them unchanged.
                if (media is BaseSubscriptionAudioMedia otherPlayerItem)
                {
                    if (FileSize != otherPlayerItem.FileSize)
                    {
                        FileSize = otherPlayerItem.FileSize;
                        modified = true;
                    }

                    if (FileHash != otherPlayerItem.FileHash)
                    {
                        FileHash = otherPlayerItem.FileHash;
                        modified = true;
                    }
                }

                return modified;
            }

            return false;
        }

        /// <summary>
        /// String representation, for debugging.
        /// </summary>
        /// 
        /// <returns>
        /// String representation, for debugging.
        /// </returns>
        public override string ToString() => $"[{GetType().Name}: '{Title}']";
        #endregion


        #region IAudioMedia Implementation
        /// <summary>
        /// See <see cref="IAudioMedia.ID"/>.
        /// </summary>
        public string ID
        {
            // Derived from the last segment of the URL path, so a URL ending in "/media/a1.mp3"
            // gives "a1.mp3". URL must be set and absolute, or LocalPath throws.
            get => Path.GetFileName(URL.LocalPath);
            // Assigned values are discarded so that ID always matches the cache filename derived
            // from URL.
            set { } // Ignored; ID value determines filename of file in playback cache.
        }

        /// <summary>
        /// See <see cref="IAudioMedia.URL"/>.
        /// </summary>
        public Uri URL { get; set; }

        /// <summary>
        /// See <see cref="IAudioMedia.Title"/>.
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// See <see cref="IAudioMedia.Duration"/>.
        /// </summary>
        public TimeSpan Duration { get; set; }

        /// <summary>
        /// See <see cref="IAudioMedia.VolumeOffset"/>.
        /// </summary>
        public float VolumeOffset { get; set; }

        /// <summary>
        /// See <see cref="IAudioMedia.AdjustedVolume"/>.
        /// </summary>
        public float AdjustedVolume
        {
            get
            {
                // Linear mapping where each decibel is 1/160 of full volume, so a 16 dB change
                // shifts the multiplier by 0.1.
                Func<float, float> getVolumeMultiplierFromDecibels = (float gain)
                    => gain / 160; // source: https://ux.stackexchange.com/a/79672

                // The base headroom of 20 - 6 = 14 dB gives 1 - 0.0875 = 0.9125 at offset 0. An
                // offset of 8 dB adds 0.05, giving 0.9625. The result is not clamped, so offsets
                // above 14 give more than 1.
                return 1 - getVolumeMultiplierFromDecibels(20 - 6) + getVolumeMultiplierFromDecibels(VolumeOffset);
            }
        }

        /// <summary>
        /// See <see cref="IAudioMedia.PlaylistTrack"/>.
        /// </summary>
        public int PlaylistTrack { get; set; }

        /// <summary>
        /// See <see cref="IAudioMedia.IsAdvertisement"/>.
        /// </summary>
        public virtual bool IsAdvertisement => false;

        /// <summary>
        /// This is a subscription item source of items, so always <c>false</c>
        /// for the sake of statistics.
        /// </summary>
        public virtual bool IsPlayable => false;
        #endregion
    }
}
