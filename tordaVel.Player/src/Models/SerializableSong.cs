/*
 * Extends the serializable media copy with song metadata: artist, album, album track, year,
 * composers, genres, tempo and compilation flag. Everything is taken once from a live ISong.
 */
using System;
using System.Collections.Generic;

namespace tordaVel.Player.Models
{
    [Serializable]
    class SerializableSong : SerializableAudioMedia, ISong
    {
        public SerializableSong(ISong sourceSong) : base(sourceSong)
        {
            this.Artist = sourceSong.Artist;
            this.Album = sourceSong.Album;
            AlbumTrack = sourceSong.AlbumTrack;
            Year = sourceSong.Year;
            Composers = sourceSong.Composers;
            // The Genres list is assigned by reference, so the copy and the source share one list.
            Genres = sourceSong.Genres;
            BeatsPerMinute = sourceSong.BeatsPerMinute;
            IsCompilation = sourceSong.IsCompilation;
        }

        /// <summary>
        /// Example output: "[SerializableSong: 'Intro', by Band]".
        /// </summary>
        public override string ToString()
        {
            return $"[{GetType().Name}: '{Title}', by {this.Artist}]";
        }

        #region Props
        public string Artist { get; set; }
        public string Album { get; set; }
        public int AlbumTrack { get; set; }
        public int Year { get; set; }
        public string Composers { get; set; }
        public List<string> Genres { get; set; }
        public int BeatsPerMinute { get; set; }
        public bool IsCompilation { get; set; }

        #endregion
    }
}
