/*
 * Stores playlists, their ordered item lists and media metadata in three sqlite-net tables reached
 * through one lazily opened connection. SaveSubscriptionPlaylistsAsync merges a full set of
 * subscription playlists in one transaction, writing rows only where they differ and removing
 * playlists and media the set no longer references; SavePlaylistAsync and DeletePlaylistAsync
 * handle the other playlists. Reads rebuild model objects through ToMedia, which decides per row
 * whether a media is playable or waiting for download, so the song, album, artist, genre and
 * search queries built on DownloadedSongs see downloaded songs only.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using SQLite;
using tordaVel.Player.Models;

namespace tordaVel.Player.Services
{
    /// <summary>
    /// The library's database, a SQLite file in the data folder: the playlists, their items in order, and each media's
    /// metadata and downloaded state. A media counts as downloaded while its file is in the media folder.
    /// </summary>
    public class SQLiteDatabaseService : IDatabaseService
    {
        #region Tables

        /// <summary>
        /// One row per stored playlist, keyed by the playlist's Key; Source decides which playlist
        /// class GetPlaylistsAsync rebuilds.
        /// </summary>
        [Table("Playlists")]
        public class PlaylistRow
        {
            [PrimaryKey]
            public string Key { get; set; }
            public string Name { get; set; }
            public int SortOrder { get; set; }
            public MediaSource Source { get; set; }
            public bool IsAggregate { get; set; }
        }

        /// <summary>
        /// Links a playlist to one media at a zero-based Position; with an auto-incremented RowID
        /// and no unique constraint, nothing stops the same media appearing twice in a playlist.
        /// </summary>
        [Table("PlaylistItems")]
        public class PlaylistItemRow
        {
            [PrimaryKey, AutoIncrement]
            public int RowID { get; set; }
            [Indexed]
            public string PlaylistKey { get; set; }
            public string MediaID { get; set; }
            public int Position { get; set; }
        }

        /// <summary>
        /// One row per media, shared by every playlist that lists it; Genres holds the names joined
        /// with newlines, and IsDownloaded counts only together with the file check in ToMedia.
        /// </summary>
        [Table("Media")]
        public class MediaRow
        {
            [PrimaryKey]
            public string ID { get; set; }
            public string URL { get; set; }
            public string Title { get; set; }
            public double DurationSeconds { get; set; }
            public float VolumeOffset { get; set; }
            public bool IsAdvertisement { get; set; }
            public string Artist { get; set; }
            public string Album { get; set; }
            public int Year { get; set; }
            public int AlbumTrack { get; set; }
            public string Composers { get; set; }
            public string Genres { get; set; }
            public int BeatsPerMinute { get; set; }
            public bool IsCompilation { get; set; }
            public long FileSize { get; set; }
            public string FileHash { get; set; }
            public bool IsDownloaded { get; set; }
        }

        #endregion

        /// <summary>
        /// The sources whose playlists come from the API; only these are replaced or removed by a
        /// subscription sync, so custom playlists survive it.
        /// </summary>
        static readonly MediaSource[] SubscriptionSources = { MediaSource.Subscription, MediaSource.Advertisement, MediaSource.Recurrent };

        /// <summary>
        /// Guards the lazy opening of the connection and is also held around every write, so no
        /// write runs while another write or the opening is in progress.
        /// </summary>
        readonly object connectionLock = new object();
        SQLiteConnection connection;

        public SQLiteDatabaseService(ILogger<SQLiteDatabaseService> log, IApplication application)
        {
            Log = log;
            Application = application;
        }

        ILogger Log { get; }
        IApplication Application { get; }

        SQLiteConnection Connection
        {
            get
            {
                lock (connectionLock)
                {
                    // Opened on first use; CreateTable makes sure each table exists before any
                    // query runs.
                    if (connection == null)
                    {
                        var path = Path.Combine(new DirectoryInfo(Application.DataDirectory()).EnsureDirectory(), "Library.db");
                        Log.Info($"Opening the library database at '{path}'.");
                        // FullMutex opens SQLite in serialized mode, so the one connection may be
                        // used from several threads at once, as the Task.Run bodies here do.
                        connection = new SQLiteConnection(path, SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create | SQLiteOpenFlags.FullMutex);
                        connection.CreateTable<PlaylistRow>();
                        connection.CreateTable<PlaylistItemRow>();
                        connection.CreateTable<MediaRow>();
                    }
                    return connection;
                }
            }
        }

        /// <summary>
        /// Opens the database on a thread-pool thread so later calls find it already open.
        /// </summary>
        public Task InitialiseAsync() => Task.Run(() => Connection);

        #region Playlists

        public Task<IEnumerable<BasePlaylist>> GetPlaylistsAsync() => Task.Run(() =>
        {
            var playlists = new List<BasePlaylist>();
            // Rows come back ordered by SortOrder, so the returned list is already in that order.
            foreach (var row in Connection.Table<PlaylistRow>().OrderBy(p => p.SortOrder).ToList())
            {
                BasePlaylist playlist;
                switch (row.Source)
                {
                    case MediaSource.Subscription: playlist = new SubscriptionPlaylist { IsAggregate = row.IsAggregate }; break;
                    case MediaSource.Advertisement: playlist = new AdvertisementsPlaylist(); break;
                    case MediaSource.Recurrent: playlist = new RecurrentPlaylist(); break;
                    case MediaSource.Custom: playlist = new CustomPlaylist(row.Key, row.Name, null); break;
                    default: continue; // The favourites and skipped playlists are the app's own single instances.
                }
                playlist.Key = row.Key;
                playlist.Name = row.Name;
                playlist.SortOrder = row.SortOrder;
                playlists.Add(playlist);
            }
            return (IEnumerable<BasePlaylist>)playlists;
        });

        /// <summary>
        /// Every write sets modified; newPlaylists collects the incoming playlists whose key was
        /// not stored before.
        /// </summary>
        public Task<SyncSubscriptionPlaylistsResult> SaveSubscriptionPlaylistsAsync(IEnumerable<SubscriptionPlaylist> playlists) => Task.Run(() =>
        {
            var newPlaylists = new List<SubscriptionPlaylist>();
            var modified = false;
            var db = Connection;

            lock (connectionLock)
            {
                db.RunInTransaction(() =>
                {
                    // Only subscription-source rows are loaded; each incoming playlist is removed
                    // from this dictionary as it is matched, so whatever is left at the end is
                    // what the API dropped.
                    var storedPlaylists = db.Table<PlaylistRow>().ToList().Where(p => SubscriptionSources.Contains(p.Source)).ToDictionary(p => p.Key);
                    // All media rows, whatever playlist lists them, so a media already stored for
                    // any playlist is updated rather than inserted again.
                    var storedMedia = db.Table<MediaRow>().ToList().ToDictionary(m => m.ID);

                    foreach (var playlist in playlists)
                    {
                        var row = new PlaylistRow { Key = playlist.Key, Name = playlist.Name, SortOrder = playlist.SortOrder, Source = playlist.Source, IsAggregate = playlist.IsAggregate };
                        // Example: stored {A, B}, incoming [A, C]: C is inserted and counted as
                        // new, A is updated only if its name, sort order, source or aggregate flag
                        // differ, and B stays in the dictionary to be deleted below.
                        if (!storedPlaylists.Remove(playlist.Key, out var storedRow))
                        {
                            newPlaylists.Add(playlist);
                            db.Insert(row);
                            modified = true;
                        }
                        else if (storedRow.Name != row.Name || storedRow.SortOrder != row.SortOrder || storedRow.Source != row.Source || storedRow.IsAggregate != row.IsAggregate)
                        {
                            db.Update(row);
                            modified = true;
                        }

                        // Only subscription media are stored; any other item type is ignored here
                        // and left out of the playlist's stored item list.
                        var items = playlist.Items.OfType<BaseSubscriptionAudioMedia>().ToList();
                        foreach (var item in items)
                        {
                            if (storedMedia.TryGetValue(item.ID, out var mediaRow))
                            {
                                // Bring the stored media up to date; a file that changed has to be downloaded again.
                                var stored = (BaseSubscriptionAudioMedia)ToMedia(mediaRow);
                                var hashChanged = mediaRow.FileHash != item.FileHash || mediaRow.FileSize != item.FileSize;
                                var genres = JoinGenres(item as ISong);
                                // The row is only rewritten when the metadata update reports a
                                // change, the URL moved or the joined genres differ.
                                if (stored.UpdateMetadataFromMedia(item) || mediaRow.URL != item.URL.AbsoluteUri || mediaRow.Genres != genres)
                                {
                                    // Example: a downloaded row whose FileHash differs from the
                                    // API's is written back with IsDownloaded false, while a new
                                    // title alone keeps it true.
                                    var updated = ToRow(stored, item.URL.AbsoluteUri, genres, mediaRow.IsDownloaded && !hashChanged);
                                    db.Update(updated);
                                    storedMedia[item.ID] = updated;
                                    modified = true;
                                }
                            }
                            else
                            {
                                // New media always start as not downloaded.
                                var newRow = ToRow(item, item.URL.AbsoluteUri, JoinGenres(item as ISong), false);
                                db.Insert(newRow);
                                // Recording the new row means a media listed in two incoming
                                // playlists is inserted once; the second time it takes the update
                                // branch, where a second Insert would break the primary key.
                                storedMedia[item.ID] = newRow;
                                modified = true;
                            }
                        }

                        // Stored IDs in position order against the incoming order: [a, b, c]
                        // against [a, c, b] differs, so the whole list is rewritten with positions
                        // 0, 1 and 2.
                        var storedItemIDs = db.Table<PlaylistItemRow>().Where(i => i.PlaylistKey == playlist.Key).OrderBy(i => i.Position).ToList().Select(i => i.MediaID);
                        if (!storedItemIDs.SequenceEqual(items.Select(i => i.ID)))
                        {
                            ReplaceItems(db, playlist.Key, items.Select(i => i.ID));
                            modified = true;
                        }
                    }

                    // What the API no longer gives goes.
                    foreach (var gone in storedPlaylists.Keys)
                    {
                        // A dropped playlist loses its item rows as well as its own row, so
                        // GetItems finds nothing left under its key.
                        db.Table<PlaylistItemRow>().Delete(i => i.PlaylistKey == gone);
                        db.Delete<PlaylistRow>(gone);
                        modified = true;
                    }
                    // References are gathered from every playlist's items, custom ones included,
                    // so media still listed only by a user playlist is kept.
                    var referenced = new HashSet<string>(db.Table<PlaylistItemRow>().ToList().Select(i => i.MediaID));
                    foreach (var orphan in storedMedia.Keys.Where(id => !referenced.Contains(id)).ToList())
                    {
                        db.Delete<MediaRow>(orphan);
                        // The file is named by the media ID in the media folder; File.Delete does
                        // nothing when that file is already gone.
                        File.Delete(Path.Combine(Application.MediaDirectory(), orphan));
                        modified = true;
                    }
                });
            }

            // playlists is enumerated again here for the count.
            Log.Info($"Stored {playlists.Count()} subscription playlists: {newPlaylists.Count} new, library {(modified ? "changed" : "unchanged")}.");
            return new SyncSubscriptionPlaylistsResult(newPlaylists, modified);
        });

        /// <summary>
        /// Writes the playlist row and its item IDs in one transaction, replacing whatever was
        /// stored under the key; IsAggregate is not set and so is stored as false, and no media
        /// rows are written here.
        /// </summary>
        public Task SavePlaylistAsync(DynamicPlaylist playlist) => Task.Run(() =>
        {
            var db = Connection;
            lock (connectionLock)
            {
                db.RunInTransaction(() =>
                {
                    db.InsertOrReplace(new PlaylistRow { Key = playlist.Key, Name = playlist.Name, SortOrder = playlist.SortOrder, Source = playlist.Source });
                    ReplaceItems(db, playlist.Key, playlist.Items.Select(i => i.ID));
                });
            }
        });

        /// <summary>
        /// Removes the playlist and its items only; media rows it referenced, and their files, stay
        /// until a subscription sync finds them unreferenced.
        /// </summary>
        public Task DeletePlaylistAsync(string key) => Task.Run(() =>
        {
            var db = Connection;
            lock (connectionLock)
            {
                db.RunInTransaction(() =>
                {
                    db.Table<PlaylistItemRow>().Delete(i => i.PlaylistKey == key);
                    db.Delete<PlaylistRow>(key);
                });
            }
        });

        public Task SetMediaDownloadedAsync(string mediaID) => Task.Run(() =>
        {
            var db = Connection;
            lock (connectionLock)
            {
                // An unknown ID is ignored; the flag alone does not make a media playable, since
                // ToMedia also checks for the file.
                var row = db.Find<MediaRow>(mediaID);
                if (row != null)
                {
                    row.IsDownloaded = true;
                    db.Update(row);
                }
            }
        });

        public Task<IEnumerable<IAudioMedia>> GetMediaForPlaylistAsync(IPlaylist playlist) => Task.Run(() =>
        {
            // A subscription playlist plays what has been downloaded; its other items are waiting for download.
            var items = GetItems(playlist.Key);
            return (IEnumerable<IAudioMedia>)(playlist is SubscriptionPlaylist ? items.Where(IsDownloaded).ToList() : items);
        });

        /// <summary>
        /// Keeps only the items ToMedia built as waiting for download, in position order.
        /// </summary>
        public Task<IEnumerable<IUndownloadedSubscriptionAudioMediaItem>> GetUndownloadedMediaForPlaylistAsync(SubscriptionPlaylist playlist)
            => Task.Run(() => (IEnumerable<IUndownloadedSubscriptionAudioMediaItem>)GetItems(playlist.Key).OfType<IUndownloadedSubscriptionAudioMediaItem>().ToList());

        /// <summary>
        /// Runs synchronously on the calling thread and counts playable items only.
        /// </summary>
        public int GetMediaCountForPlaylist(SubscriptionPlaylist playlist) => GetItems(playlist.Key).Count(IsDownloaded);

        public async Task<IEnumerable<SubscriptionPlaylist>> GetUndownloadedPlaylistsAsync()
        {
            var playlists = (await GetPlaylistsAsync()).OfType<SubscriptionPlaylist>().ToList();
            // A playlist qualifies when at least one of its items is waiting for download; each
            // playlist's items are read in turn.
            return playlists.Where(p => GetItems(p.Key).Any(i => i is IUndownloadedSubscriptionAudioMediaItem)).ToList();
        }

        #endregion

        #region Songs, albums, artists and genres

        public Task<IEnumerable<ISong>> GetAllDownloadedSongsAsync() => Task.Run(() => (IEnumerable<ISong>)DownloadedSongs().ToList());

        /// <summary>
        /// Covers advertisements as well as songs, unlike DownloadedSongs; the file check in
        /// ToMedia decides what counts as downloaded.
        /// </summary>
        public Task<IEnumerable<IAudioMedia>> GetAllDownloadedMediaAsync()
            => Task.Run(() => (IEnumerable<IAudioMedia>)Connection.Table<MediaRow>().ToList().Select(ToMedia).Where(IsDownloaded).ToList());

        /// <summary>
        /// A null filter matches everything; results are ordered by album track, then title.
        /// </summary>
        public Task<IEnumerable<ISong>> GetSongsAsync(string artist, string album, string genre = null) => Task.Run(() =>
            (IEnumerable<ISong>)DownloadedSongs()
                .Where(s => (artist == null || s.Artist == artist) && (album == null || s.Album == album) && (genre == null || s.Genres.Contains(genre)))
                .OrderBy(s => s.AlbumTrack).ThenBy(s => s.Title)
                .ToList());

        public Task<IEnumerable<ISong>> GetSongsWithBPMAsync() => Task.Run(() => (IEnumerable<ISong>)DownloadedSongs().Where(s => s.BeatsPerMinute > 0).ToList());

        public Task<IEnumerable<Album>> GetAllAlbumsAsync() => Task.Run(() => Albums(DownloadedSongs()));

        public Task<IEnumerable<Album>> GetAlbumsForArtistsAsync(Artist[] artists) => Task.Run(() =>
        {
            var names = artists.Select(a => a.Name).ToList();
            var songs = DownloadedSongs().Where(s => names.Contains(s.Artist)).ToList();
            // Albums are reordered by the earliest year among the artists' songs on them; OrderBy
            // is stable, so albums with the same year keep the title order Albums gave them.
            return Albums(songs).OrderBy(album => songs.Where(s => s.Album == album.Title).Min(s => s.Year)).AsEnumerable();
        });

        public Task<IEnumerable<Artist>> GetArtistsForGenreAsync(Genre genre) => Task.Run(() => Artists(DownloadedSongs().Where(s => s.Genres.Contains(genre.Name))));

        public Task<IEnumerable<Album>> GetAlbumsForGenreAsync(Genre genre) => Task.Run(() => Albums(DownloadedSongs().Where(s => s.Genres.Contains(genre.Name))));

        public Task<IEnumerable<ISong>> GetSongsForGenreAsync(Genre genre) => GetSongsAsync(null, null, genre.Name);

        public Task<IEnumerable<Genre>> GetAllGenresAsync() => Task.Run(() => Genres());

        /// <summary>
        /// The comparison ignores case, and the first match in the sorted list wins.
        /// </summary>
        public Task<Genre> GetGenreByNameAsync(string name) => Task.Run(() => Genres().FirstOrDefault(g => string.Equals(g.Name, name, StringComparison.OrdinalIgnoreCase)));

        #endregion

        #region Search

        public Task<IEnumerable<Artist>> SearchArtistsAsync(string query) => Task.Run(() => Artists(DownloadedSongs().Where(s => Matches(s.Artist, query))));

        public Task<IEnumerable<Album>> SearchAlbumsAsync(string query) => Task.Run(() => Albums(DownloadedSongs().Where(s => Matches(s.Album, query))));

        public Task<IEnumerable<SubscriptionSong>> SearchSongsAsync(string query)
            => Task.Run(() => (IEnumerable<SubscriptionSong>)DownloadedSongs().Where(s => Matches(s.Title, query)).OrderBy(s => s.Title).ToList());

        public async Task<IEnumerable<SubscriptionPlaylist>> SearchPlaylistsAsync(string query)
        {
            var playlists = (await GetPlaylistsAsync()).OfType<SubscriptionPlaylist>();
            // Only Subscription-source playlists with at least one downloaded item are returned,
            // so a matching playlist with no finished download is left out.
            return playlists.Where(p => p.Source == MediaSource.Subscription && Matches(p.Name, query) && GetMediaCountForPlaylist(p) > 0).ToList();
        }

        /// <summary>
        /// Case-insensitive substring test; a null query acts as an empty one and matches every
        /// non-null value, and a null value never matches.
        /// </summary>
        static bool Matches(string value, string query) => value != null && value.IndexOf(query ?? "", StringComparison.OrdinalIgnoreCase) >= 0;

        #endregion

        #region Helpers

        /// <summary>
        /// Builds a playlist's media in position order with one Find per item; an item whose media
        /// row is missing is skipped, and PlaylistTrack is one-based, so position 0 becomes track
        /// 1.
        /// </summary>
        List<IAudioMedia> GetItems(string playlistKey)
        {
            var db = Connection;
            var rows = db.Table<PlaylistItemRow>().Where(i => i.PlaylistKey == playlistKey).OrderBy(i => i.Position).ToList();
            var items = new List<IAudioMedia>(rows.Count);
            foreach (var row in rows)
            {
                var media = db.Find<MediaRow>(row.MediaID);
                if (media != null)
                {
                    var item = (BaseSubscriptionAudioMedia)ToMedia(media);
                    item.PlaylistTrack = row.Position + 1;
                    items.Add(item);
                }
            }
            return items;
        }

        static void ReplaceItems(SQLiteConnection db, string playlistKey, IEnumerable<string> mediaIDs)
        {
            // Delete then insert, numbering positions from 0 in the given order; both callers run
            // this inside a transaction.
            db.Table<PlaylistItemRow>().Delete(i => i.PlaylistKey == playlistKey);
            db.InsertAll(mediaIDs.Select((id, position) => new PlaylistItemRow { PlaylistKey = playlistKey, MediaID = id, Position = position }).ToList());
        }

        /// <summary>
        /// Advertisements and rows not flagged downloaded are filtered in the query; ToMedia still
        /// checks the file, so a flagged song whose file is gone comes back as
        /// UndownloadedSubscriptionSong rather than SubscriptionSong.
        /// </summary>
        IEnumerable<SubscriptionSong> DownloadedSongs()
            => Connection.Table<MediaRow>().Where(m => !m.IsAdvertisement && m.IsDownloaded).ToList().Select(ToMedia).OfType<SubscriptionSong>();

        /// <summary>
        /// Groups by album title, skipping blank ones; an album gets a null artist when its songs
        /// have more than one artist and any is a compilation, otherwise its first song's artist,
        /// so an album with songs by P and Q, one flagged compilation, has no artist.
        /// </summary>
        static IEnumerable<Album> Albums(IEnumerable<ISong> songs)
            => songs.Where(s => !string.IsNullOrWhiteSpace(s.Album))
                .GroupBy(s => s.Album)
                .Select(album => new Album(album.Key, album.Select(s => s.Artist).Distinct().Count() > 1 && album.Any(s => s.IsCompilation) ? null : album.First().Artist))
                .OrderBy(album => album.Title, StringComparer.OrdinalIgnoreCase)
                .ToList();

        /// <summary>
        /// Distinct names compared exactly, then sorted ignoring case; blank names are left out.
        /// </summary>
        static IEnumerable<Artist> Artists(IEnumerable<ISong> songs)
            => songs.Select(s => s.Artist).Where(a => !string.IsNullOrWhiteSpace(a)).Distinct().OrderBy(a => a, StringComparer.OrdinalIgnoreCase).Select(a => new Artist(a)).ToList();

        /// <summary>
        /// Genre numbers are the one-based place in the case-insensitive sorted list, so they shift
        /// when a genre is added or removed; Distinct is case-sensitive, so Rock and rock are two
        /// genres.
        /// </summary>
        IEnumerable<Genre> Genres()
            => DownloadedSongs().SelectMany(s => s.Genres).Where(g => !string.IsNullOrWhiteSpace(g)).Distinct().OrderBy(g => g, StringComparer.OrdinalIgnoreCase)
                .Select((name, index) => new Genre(index + 1, name)).ToList();

        /// <summary>
        /// Decided by type alone, as ToMedia built the object.
        /// </summary>
        static bool IsDownloaded(IAudioMedia media) => !(media is IUndownloadedSubscriptionAudioMediaItem);

        /// <summary>
        /// Genres are stored as one string, Rock and Pop becoming Rock, a newline, then Pop, which
        /// ToMedia splits back; a media that is not a song stores null.
        /// </summary>
        static string JoinGenres(ISong song) => song?.Genres == null ? null : string.Join("\n", song.Genres);

        /// <summary>
        /// The media a row stands for: downloaded (its file in the media folder) or waiting for download (its URL remote).
        /// </summary>
        IAudioMedia ToMedia(MediaRow row)
        {
            var path = Path.Combine(Application.MediaDirectory(), row.ID);
            // Both the stored flag and the file are needed; a downloaded row whose file was
            // removed is treated as waiting for download again, with its remote URL.
            var downloaded = row.IsDownloaded && File.Exists(path);

            BaseSubscriptionAudioMedia media;
            if (row.IsAdvertisement)
            {
                media = downloaded ? new SubscriptionAdvertisement() : new UndownloadedSubscriptionAdvertisement();
            }
            else
            {
                var song = downloaded ? new SubscriptionSong() : (BaseSubscriptionSong)new UndownloadedSubscriptionSong();
                song.Artist = row.Artist;
                song.Album = row.Album;
                song.Year = row.Year;
                song.AlbumTrack = row.AlbumTrack;
                song.Composers = row.Composers;
                // A null or empty genre string gives an empty list, so Genres is never null on a
                // rebuilt song.
                song.Genres = string.IsNullOrEmpty(row.Genres) ? new List<string>() : row.Genres.Split('\n').ToList();
                song.BeatsPerMinute = row.BeatsPerMinute;
                song.IsCompilation = row.IsCompilation;
                media = song;
            }

            // Downloaded media play from the local file; the others keep the stored remote URL.
            media.URL = downloaded ? new Uri(path) : new Uri(row.URL);
            media.Title = row.Title;
            media.Duration = TimeSpan.FromSeconds(row.DurationSeconds);
            media.VolumeOffset = row.VolumeOffset;
            media.FileSize = row.FileSize;
            media.FileHash = row.FileHash;
            return media;
        }

        /// <summary>
        /// Song fields come from the media only when it is a song; for an advertisement they stay
        /// null, zero or false, while URL, genres and the downloaded flag come from the caller.
        /// </summary>
        static MediaRow ToRow(BaseSubscriptionAudioMedia media, string url, string genres, bool isDownloaded)
        {
            var song = media as ISong;
            return new MediaRow
            {
                ID = media.ID,
                URL = url,
                Title = media.Title,
                DurationSeconds = media.Duration.TotalSeconds,
                VolumeOffset = media.VolumeOffset,
                IsAdvertisement = media.IsAdvertisement,
                Artist = song?.Artist,
                Album = song?.Album,
                Year = song?.Year ?? 0,
                AlbumTrack = song?.AlbumTrack ?? 0,
                Composers = song?.Composers,
                Genres = genres,
                BeatsPerMinute = song?.BeatsPerMinute ?? 0,
                IsCompilation = song?.IsCompilation ?? false,
                FileSize = media.FileSize,
                FileHash = media.FileHash,
                IsDownloaded = isDownloaded,
            };
        }

        #endregion
    }
}
