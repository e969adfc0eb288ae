/*
 * Downloads undownloaded subscription audio on a background task, one file at a time, behind Start
 * and Stop. Start launches a run, or, when a run is live, sets a flag so that run makes one more
 * pass. Stop cancels the token and clears the flag, and a later Start waits for the stopped run to
 * end before its own begins. Each pass reads the undownloaded playlists and holds back on cellular
 * unless the configuration allows it. It writes each item to a .part file, checks its size and
 * hash, moves it to its final name and marks it downloaded, reporting progress, completion and
 * failures as events.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using tordaVel.Player.Models;

namespace tordaVel.Player.Services
{
    /// <summary>
    /// Downloads the audio of the subscription playlists' items into the media folder, one after another, checking each
    /// file against the size and SHA-256 hash the API gave for it before it counts as downloaded.
    /// </summary>
    public class AudioMediaDownloadService : IAudioMediaDownloadService
    {
        /// <summary>
        /// Guards cancellation, run and runAgain, which Start, Stop and the running loop all touch.
        /// </summary>
        readonly object runLock = new object();
        /// <summary>
        /// Token source of the latest run; a fresh one is made for each new run and Stop cancels
        /// it.
        /// </summary>
        CancellationTokenSource cancellation;
        /// <summary>
        /// Task of the latest run, including its wait for the run before it.
        /// </summary>
        Task run;
        /// <summary>
        /// Set when Start is called during a live run so RunAsync makes another pass; cleared at
        /// the start of each pass and by Stop.
        /// </summary>
        bool runAgain;

        public AudioMediaDownloadService(ILogger<AudioMediaDownloadService> log, IApplication application, ISettingsService settings, IAPIClient api, IDatabaseService database, INetworkService network)
        {
            Log = log;
            Application = application;
            Settings = settings;
            API = api;
            Database = database;
            Network = network;
        }

        ILogger Log { get; }
        IApplication Application { get; }
        ISettingsService Settings { get; }
        IAPIClient API { get; }
        IDatabaseService Database { get; }
        INetworkService Network { get; }

        public event EventHandler<DownloadsPendingEventArgs> DownloadsPending;
        public event EventHandler<DownloadProgressEventArgs> DownloadProgressChanged;
        public event EventHandler DownloadsComplete;
        public event EventHandler<ErrorEventArgs> DownloadServiceError;

        /// <summary>
        /// Starts downloading what hasn't been downloaded; while downloads run, has them look again once they're done.
        /// </summary>
        public void Start()
        {
            lock (runLock)
            {
                // A run counts as live only while unfinished and uncancelled, so a cancelled run
                // that is still winding down gets a successor instead of a repeat request.
                if (run != null && !run.IsCompleted && !cancellation.IsCancellationRequested)
                {
                    runAgain = true;
                    return;
                }
                cancellation = new CancellationTokenSource();
                var token = cancellation.Token;
                var stoppedRun = run ?? Task.CompletedTask;    // A stopped run that hasn't ended yet ends before this one starts.
                // Start returns at once; the work runs on the thread pool.
                run = Task.Run(async () => { await stoppedRun; await RunAsync(token); });
            }
        }

        public void Stop()
        {
            lock (runLock)
            {
                // Without this, a repeat requested before Stop could still count when the
                // cancelled pass ends.
                runAgain = false;
                cancellation?.Cancel();
            }
        }

        async Task RunAsync(CancellationToken cancellationToken)
        {
            do
            {
                // Cleared before the pass, so any number of Start calls during the pass add up to
                // just one more pass.
                lock (runLock)
                    runAgain = false;

                try
                {
                    await DownloadAllAsync(cancellationToken);
                }
                catch (OperationCanceledException)
                {
                    // Cancellation ends the loop quietly, with no error event.
                    Log.Info("Downloads stopped.");
                    return;
                }
                catch (Exception ex)
                {
                    // Any other failure ends the run after one error event, with no retry here.
                    Log.Error("Downloads failed.", ex);
                    DownloadServiceError?.Invoke(this, new ErrorEventArgs(ex.Message, ex));
                    return;
                }
            }
            while (runAgain && !cancellationToken.IsCancellationRequested);
        }

        async Task DownloadAllAsync(CancellationToken cancellationToken)
        {
            var playlists = (await Database.GetUndownloadedPlaylistsAsync()).ToList();
            if (playlists.Count == 0)
            {
                Log.Info("Nothing to download.");
                DownloadsComplete?.Invoke(this, EventArgs.Empty);
                return;
            }

            // A missing configuration counts as cellular downloads disabled; the run just ends,
            // and a later Start tries again.
            if (Network.Reachability == NetworkReachability.ViaCellular && !(Settings.Configuration?.CellularDownloadsEnabled ?? false))
            {
                Log.Warning("Downloads wait for a connection that isn't cellular.");
                DownloadServiceError?.Invoke(this, new ErrorEventArgs(Strings.DownloadConnectivityAlertMessage));
                return;
            }

            DownloadsPending?.Invoke(this, new DownloadsPendingEventArgs(playlists));

            foreach (var playlist in playlists)
            {
                // Total playlist progress is the sum of the items' declared file sizes.
                var items = (await Database.GetUndownloadedMediaForPlaylistAsync(playlist)).Cast<BaseSubscriptionAudioMedia>().ToList();
                var playlistProgress = new ProgressInfo<long>(0, items.Sum(i => i.FileSize));

                foreach (var item in items)
                {
                    cancellationToken.ThrowIfCancellationRequested();

                    var mediaItem = (IUndownloadedSubscriptionAudioMediaItem)item;
                    // Example: items of 100 and 200 bytes; after the first, Completed is 100, so
                    // when the second reports 50 bytes the playlist shows 100 + 50 = 150.
                    var completedBefore = playlistProgress.Completed;
                    if (await DownloadAsync(item, cancellationToken, progress =>
                    {
                        playlistProgress.Completed = completedBefore + progress.Completed;
                        DownloadProgressChanged?.Invoke(this, new DownloadProgressEventArgs(mediaItem, progress, playlist, playlistProgress));
                    }))
                    {
                        // The playlist's item cache is dropped only after a successful download.
                        playlist.KillItemCache();
                    }
                    // Progress moves on by the declared size whether the item succeeded or was
                    // discarded, so the next item starts from the right base: 90 of 100 bytes and
                    // then a failure still leaves base + 100.
                    playlistProgress.Completed = completedBefore + item.FileSize;
                }
            }

            Log.Info("Downloads complete.");
            DownloadsComplete?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Downloads the item's audio; it is marked downloaded when the file has the size and hash the API gave for it.
        /// </summary>
        async Task<bool> DownloadAsync(BaseSubscriptionAudioMedia item, CancellationToken cancellationToken, Action<ProgressInfo<long>> progressHandler)
        {
            // The file is named by the item ID; the .part sibling keeps an unfinished file from
            // sitting under the final name.
            var path = Path.Combine(Application.MediaDirectory(), item.ID);
            var partPath = path + ".part";
            Log.Info($"Downloading {item} to '{path}'...");

            // FileMode.Create truncates any .part file left by a cancelled attempt.
            using (var file = new FileStream(partPath, FileMode.Create, FileAccess.ReadWrite))
            {
                try
                {
                    // Cancellation passes through the filter below and leaves the .part file for
                    // the next attempt to overwrite.
                    await API.DownloadMediaAsync(Settings.DeviceID, item.ID, file, cancellationToken, progressHandler);
                }
                catch (Exception ex) when (ex is not OperationCanceledException)
                {
                    Log.Warning($"The download of {item} failed. Skipping it.", ex);
                    // The stream is closed first because the file is still open when it is
                    // deleted.
                    file.Close();
                    File.Delete(partPath);
                    return false;
                }

                // Rewound so the hash covers everything that was written.
                file.Position = 0;
                var hash = Convert.ToHexString(await SHA256.HashDataAsync(file, cancellationToken));
                // A FileSize of zero or less skips the size check, and an empty FileHash skips the
                // hash check; the hash is compared ignoring case because ToHexString gives upper
                // case.
                if ((item.FileSize > 0 && file.Length != item.FileSize) || (!string.IsNullOrEmpty(item.FileHash) && !hash.Equals(item.FileHash, StringComparison.OrdinalIgnoreCase)))
                {
                    Log.Warning($"The download of {item} is {file.Length:n0} bytes with hash {hash}, where {item.FileSize:n0} bytes with hash {item.FileHash} were expected. Discarding it.");
                    file.Close();
                    File.Delete(partPath);
                    return false;
                }
            }

            // The move comes after the using block has closed the stream, and it replaces any file
            // already there; the database is marked only once the file has its final name.
            File.Move(partPath, path, true);
            await Database.SetMediaDownloadedAsync(item.ID);
            Log.Info($"Downloaded {item}.");
            return true;
        }
    }
}
