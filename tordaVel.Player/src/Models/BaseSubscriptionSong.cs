using System.Collections.Generic;

namespace tordaVel.Player.Models
{
    /// <summary>
    /// A subscription song whose ISong fields are settable, so they can be filled in after
    /// construction.
    /// </summary>
    public abstract class BaseSubscriptionSong : BaseSubscriptionAudioMedia, ISong
    {
        #region Methods
        /// <summary>
        /// Uses the runtime type name, so subclasses get a matching text without overriding it.
        /// </summary>
        public override string ToString() => $"[{GetType().Name}: '{Title}', by {Artist}]";
        #endregion


        #region ISong Implementation
        /// <summary>
        /// See <see cref="ISong.Artist"/>.
        /// </summary>
        public string Artist { get; set; }

        /// <summary>
        /// See <see cref="ISong.Album"/>.
        /// </summary>
        public string Album { get; set; }

        /// <summary>
        /// See <see cref="ISong.Year"/>.
        /// </summary>
        public int Year { get; set; }

        /// <summary>
        /// See <see cref="ISong.AlbumTrack"/>.
        /// </summary>
        public int AlbumTrack { get; set; }

        /// <summary>
        /// See <see cref="ISong.Composers"/>.
        /// </summary>
        public string Composers { get; set; }

        /// <summary>
        /// See <see cref="ISong.BeatsPerMinute"/>.
        /// </summary>
        public int BeatsPerMinute { get; set; }

        /// <summary>
        /// See <see cref="ISong.IsCompilation"/>.
        /// </summary>
        public bool IsCompilation { get; set; }

        /// <summary>
        /// See <see cref="ISong.Genres"/>.
        /// </summary>
        public List<string> Genres { get; set; }
        #endregion
    }
}
