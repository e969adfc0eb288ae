using System.Collections.Generic;
using System.Linq;
using Nito.AsyncEx;
using tordaVel.Player.Services;

namespace tordaVel.Player.Models
{
    /// <summary>
    /// Album information.
    /// </summary>
    public class Album : ISearchable
    {
        #region Member Variables
        /// <summary>
        /// Null until Songs is first read; the list is fetched once and cached, including when it
        /// is empty.
        /// </summary>
        private List<ISong> songs;
        #endregion


        #region Constructors
        /// <summary>
        /// Creates a new instance of <see cref="Album"/>.
        /// </summary>
        /// 
        /// <param name="title">
        /// Album title.
        /// </param>
        /// <param name="artist">
        /// Artist(s).
        /// </param>
        public Album(string title, string artist)
        {
            Title = title;
            Artist = artist;
        }
        #endregion


        #region Computed Properties
        /// <summary>
        /// Album title.
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// Artist(s).
        /// </summary>
        public string Artist { get; set; }

        /// <summary>
        /// Year album releases.
        /// </summary>
        public int Year => Songs.FirstOrDefault()?.Year ?? 0;

        /// <summary>
        /// Songs in the album.
        /// </summary>
        public List<ISong> Songs
        {
            get
            {
                if (songs == null)
                {
                    // AsyncContext.Run blocks the caller until the query finishes. Reading Year
                    // triggers this load too.
                    IDatabaseService database = (IDatabaseService)App.ServiceProvider.GetService(typeof(IDatabaseService));
                    // The fetched list is kept for the life of the instance, so later database
                    // changes are not picked up here.
                    songs = AsyncContext.Run(() => database.GetSongsAsync(Artist, Title)).ToList();
                }

                return songs;
            }
        }
        #endregion


        #region Methods
        /// <summary>
        /// Returns a list of all albums in the database.
        /// </summary>
        public static List<Album> GetAll()
        {
            // Blocks the caller until the query finishes; each call queries the database again and
            // nothing is cached.
            IDatabaseService database = (IDatabaseService)App.ServiceProvider.GetService(typeof(IDatabaseService));
            return AsyncContext.Run(() => database.GetAllAlbumsAsync()).ToList();
        }

        /// <summary>
        /// Returns a list of <see cref="Album"/> instances for the given
        /// artist, in ascending order by album year.
        /// </summary>
        /// 
        /// <param name="artist">
        /// Artist to get albums for.
        /// </param>
        /// 
        /// <returns>
        /// List of <see cref="Album"/> instances, in ascending order by album
        /// year.
        /// </returns>
        public static List<Album> GetForArtist(Artist artist)
        {
            IDatabaseService database = (IDatabaseService)App.ServiceProvider.GetService(typeof(IDatabaseService));
            // The service takes a collection of artists, so the single artist is wrapped in a
            // one-element array.
            return AsyncContext.Run(() => database.GetAlbumsForArtistsAsync(new Artist[] { artist })).ToList();
        }
        #endregion


        #region ISearchable Implementation
        /// <summary>
        /// See <see cref="Title"/>.
        /// </summary>
        string ISearchable.Title => Title;

        /// <summary>
        /// See <see cref="ISong.Artist"/>.
        /// </summary>
        string ISearchable.Description => Artist;

        /// <summary>
        /// Always returns <c>true</c>.
        /// </summary>
        bool ISearchable.HasThumbnail => true;
        #endregion
    }
}
