/*
 * Records media events in an in-memory queue and uploads them in batches. The Track methods stamp
 * each event with the device ID and the current client and user IDs, then add it under a lock.
 * UploadTrackedEventsBatchAsync takes everything queued in one step, empties the queue, and sends
 * it. If sending fails, the batch goes back to the front of the queue. It is then sent on the next
 * call, ahead of events tracked in the meantime.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using tordaVel.Player.Models;

namespace tordaVel.Player.Services
{
    /// <summary>
    /// Keeps a record of what happens to media (played, failed, favourited, blocked) and sends the records to the API
    /// in batches; a batch that can't be sent is kept for the next.
    /// </summary>
    public class AnalyticsService : IAnalyticsService
    {
        /// <summary>
        /// Shared by the Track methods and the upload; every access to it is made under a lock on
        /// the list itself.
        /// </summary>
        readonly List<TrackedEvent> queue = new List<TrackedEvent>();

        public AnalyticsService(ILogger<AnalyticsService> log, ISettingsService settings, IAccountService account, IAPIClient api)
        {
            Log = log;
            Settings = settings;
            Account = account;
            API = api;
        }

        ILogger Log { get; }
        ISettingsService Settings { get; }
        IAccountService Account { get; }
        IAPIClient API { get; }

        public void TrackMediaPlayback(IAudioMedia media) => Track(TrackedEvent.EventType.MediaPlayed, media);
        public void TrackFailedPlayback(IAudioMedia media) => Track(TrackedEvent.EventType.SongPlaybackFailed, media);
        public void TrackSongFavourite(ISong song) => Track(TrackedEvent.EventType.SongFavourited, song);
        public void TrackSongBlock(ISong song) => Track(TrackedEvent.EventType.SongBlocked, song);

        void Track(TrackedEvent.EventType type, IAudioMedia media)
        {
            var trackedEvent = new TrackedEvent(type, media?.ID);
            trackedEvent.APIModel.UDID = Settings.DeviceID;
            // With no client or user loaded, the IDs are sent as 0 instead of failing.
            trackedEvent.APIModel.ClientID = Account.Client?.ID ?? 0;
            trackedEvent.APIModel.UserID = Account.User?.ID ?? 0;

            lock (queue)
                queue.Add(trackedEvent);
        }

        public async Task UploadTrackedEventsBatchAsync()
        {
            TrackedEvent[] batch;
            lock (queue)
            {
                // The copy and the clear happen under one lock, so an event tracked during the
                // upload waits for the next batch rather than being lost or sent twice.
                batch = queue.ToArray();
                queue.Clear();
            }
            // With nothing queued, no API call is made.
            if (batch.Length == 0)
                return;

            try
            {
                Log.Info($"Uploading {batch.Length} tracked events...");
                // The whole batch goes in one call with a 30-second timeout.
                await API.TrackEventsForDeviceAsync(Settings.DeviceID, batch.Select(e => e.APIModel).ToArray(), new CancellationTokenSource(TimeSpan.FromSeconds(30)).Token);
                Log.Info("Uploaded the tracked events.");
            }
            catch (Exception ex)
            {
                Log.Warning("Couldn't upload the tracked events; keeping them for next time.", ex);
                lock (queue)
                    queue.InsertRange(0, batch);
            }
        }
    }
}
