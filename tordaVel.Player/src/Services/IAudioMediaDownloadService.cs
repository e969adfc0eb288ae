using System;

namespace tordaVel.Player.Services
{
    /// <summary>
    /// Downloads the audio of the subscription playlists' items.
    /// </summary>
    public interface IAudioMediaDownloadService
    {
        /// <summary>
        /// Calling Start while downloads run makes them look again when they end, instead of
        /// starting a second run.
        /// </summary>
        void Start();
        void Stop();

        event EventHandler<DownloadsPendingEventArgs> DownloadsPending;
        event EventHandler<DownloadProgressEventArgs> DownloadProgressChanged;
        event EventHandler DownloadsComplete;
        event EventHandler<ErrorEventArgs> DownloadServiceError;
    }
}
