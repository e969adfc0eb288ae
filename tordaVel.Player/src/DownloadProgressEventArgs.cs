/*
 * Carries one download progress report: an undownloaded subscription media item with its progress,
 * and a subscription playlist with that playlist's progress.
 */
using System;
using tordaVel.Player.Models;

namespace tordaVel.Player
{
    public class DownloadProgressEventArgs : EventArgs
    {
        public DownloadProgressEventArgs(IUndownloadedSubscriptionAudioMediaItem mediaItem, ProgressInfo<long> mediaItemProgress, SubscriptionPlaylist playlist, ProgressInfo<long> playlistProgress)
        {
            MediaItem = mediaItem;
            MediaItemProgress = mediaItemProgress;
            Playlist = playlist;
            PlaylistProgress = playlistProgress;
        }

        public IUndownloadedSubscriptionAudioMediaItem MediaItem { get; private set; }
        public ProgressInfo<long> MediaItemProgress { get; private set; }

        /// <summary>
        /// Playlist has no setter at all, so only the constructor sets it; the other three have
        /// private setters.
        /// </summary>
        public SubscriptionPlaylist Playlist { get; }
        public ProgressInfo<long> PlaylistProgress { get; private set; }
    }
}
