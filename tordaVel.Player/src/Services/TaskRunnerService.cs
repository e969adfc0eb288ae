/*
 * Runs the player's periodic maintenance jobs (device ping, clock check, media sync,
 * server-requested log upload and reboot, configuration refresh, analytics upload) and the
 * playback-schedule check that drives the shared PlaybackEngine. Each job catches and logs its own
 * failures, so one bad run does not end its loop. The StartRecurring* methods register each loop
 * by name in a dictionary of cancellation sources: starting a name again cancels the older loop,
 * and every loop also stops once Account.User is null. The schedule check compares the configured
 * schedule's current timeblock with PlaybackEngine.Instance.ActiveTimeblock to decide whether to
 * switch playlists, queue play-all, start, or stop.
 */
using Microsoft.Extensions.Logging;
using tordaVel.API;
using tordaVel.API.Models;
using tordaVel.Player.Models;
using tordaVel.Player.Services;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using WelbeBex;
using WelbeBex.Xplat;

namespace tordaVel.Player.Services
{
    public class TaskRunnerService : ITaskRunnerService
    {
        /// <summary>
        /// Set to true only when StartInitialPlayback hands a non-empty play-all playlist to the
        /// engine, and never cleared in this class, so the no-schedule initial playback happens at
        /// most once per service instance.
        /// </summary>
        bool postLoginPlaybackStarted;
        /// <summary>
        /// Only stores the dependencies; nothing runs until a task method or a StartRecurring*
        /// method is called.
        /// </summary>
        public TaskRunnerService(ILogger<TaskRunnerService> log, IApplication application, ISettingsService settings, IPlatformService platformService, IAPIClient api, IAccountService account, IDevicePingService devicePingService, IMediaLibraryService mediaLibrary, IAnalyticsService analyticsService)
        {
            this.Log = log;
            this.Application = application;
            this.Settings = settings;
            this.PlatformService = platformService;
            this.API = api;
            this.Account = account;
            this.DevicePingService = devicePingService;
            this.MediaLibrary = mediaLibrary;
            this.AnalyticsService = analyticsService;

        }

        ILogger Log { get; }

        IApplication Application { get; }

        ISettingsService Settings { get; }

        IPlatformService PlatformService { get; }

        IAPIClient API { get; }

        IAccountService Account { get; }

        IDevicePingService DevicePingService { get; }

        IMediaLibraryService MediaLibrary { get; }
        
        IAnalyticsService AnalyticsService { get; }

        /// <summary>
        /// Builds the ping from DevicePingService, then sends it. Any exception, including the
        /// 10-second timeout cancelling the upload, is logged as a warning and swallowed, so a
        /// recurring loop keeps going.
        /// </summary>
        public async Task SendDevicePingAsync()
        {
            try
            {
                Log.Info("Sending device info ping to API...");
                var ping = await DevicePingService.CreateDevicePingAsync();
                // The timeout source is created here, after the ping is built, so the 10 seconds
                // cover only the API call.
                await API.UpdateDevicePingAsync(ping, new CancellationTokenSource(TimeSpan.FromSeconds(10)).Token);

                Log.Info("Sent device info ping to API.");
            }
            catch (Exception e)
            {
                Log.Warning("An error occurred. This is non-fatal, but should be looked in to. Error: " + e.Message, e);
            }
        }

        /// <summary>
        /// Hands the logger and API client to the platform service; errors are only logged.
        /// </summary>
        public async Task CheckSystemClockAccuracyAsync()
        {
            try
            {
                await this.PlatformService.CheckSystemClockAccuracyAsync(this.Log, this.API);
            }
            catch (Exception e)
            {
                Log.Warning("An error occurred. This is non-fatal, but should be looked in to. Error: " + e.Message, e);
            }
        }

        /// <summary>
        /// Syncs playlists only when the given schedule is active at the local current time;
        /// otherwise it just logs.
        /// </summary>
        public async Task SyncMediaLibraryAsync(Models.ActiveSchedule schedule)
        {
            try
            {
                if (schedule.IsActive(DateTimeOffset.Now))
                {
                    await this.MediaLibrary.SyncPlaylistsAsync();
                }
                else
                {
                    Log.Info($"Media library sync called, but not within the active schedule.");
                }

            }
            catch (Exception e)
            {
                Log.Warning("An error occurred. This is non-fatal, but should be looked in to. Error: " + e.Message, e);
            }
        }

        public async Task CheckForLogRequestAsync()
        {
            // The whole body runs through Task.Run, so the synchronous file enumeration and
            // compression below happen on a thread-pool thread.
            await Task.Run(async () =>
            {
                try
                {
                    Log.Info("Checking API for any log request...");
                    var cts = new CancellationTokenSource(TimeSpan.FromSeconds(30));
                    var request = await API.CheckForLogRequestAsync(this.Settings.DeviceID, cts.Token);

                    // A null result means there is no pending request, and nothing is archived.
                    if (request == null)
                    {
                        Log.Info("No log request.");
                        return;
                    }

                    Log.Info($"There's a log request '{request.ID}'.");
                    // The window runs back DaysToSend days from the request time and is snapped to
                    // the start of that UTC day. For example, a request stamped 15:00 at +02:00
                    // with DaysToSend 3 becomes 13:00 UTC three days earlier, and .Date trims it
                    // to midnight. This means whole UTC days are sent.
                    var since = (request.RequestTimestamp - TimeSpan.FromDays(request.DaysToSend)).ToUniversalTime().Date;
                    var logsDir = new DirectoryInfo(this.Application.LogsDirectory());
                    Log.Info($"Sending all logs in directory '{logsDir}' from {since} UTC onwards.");

                    // The archive lives inside the logs directory itself, but its .gz extension
                    // keeps the enumeration below from adding it to itself. FileMode.Create
                    // overwrites any leftover file with the same request ID.
                    var archivePath = Path.Combine(logsDir.FullName, request.ID.ToString() + ".gz");

                    Log.Info("Creating archive file at '" + archivePath + "'...");
                    // Every matching file is copied in turn into one gzip stream, so the result is
                    // a single concatenated text with no file boundaries, not a multi-file
                    // archive.
                    using (var outStream = File.Open(archivePath, FileMode.Create))
                    using (var compressor = new GZipStream(outStream, CompressionLevel.Optimal))
                    {
                        var allowedExtensions = new string[] { ".txt", ".log" };
                        foreach (var filePath in Directory.EnumerateFiles(logsDir.FullName))
                        {
                            // Lower-casing lets ".LOG" or ".Txt" match the allowed list.
                            var ext = Path.GetExtension(filePath).ToLower();

                            if (!allowedExtensions.Contains(ext))
                                continue;

                            // Uses the UTC write time so it compares like-for-like with the UTC
                            // day start computed above.
                            if (File.GetLastWriteTimeUtc(filePath) < since)
                                continue;

                            Log.Info("Adding file '" + Path.GetFileName(filePath) + "'...");
                            // FileShare.ReadWrite allows opening files that the running logger
                            // still holds open for writing.
                            using (var fileStream = File.Open(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                            {
                                fileStream.CopyTo(compressor);
                            }
                        }
                    }

                    // Both using blocks have ended by now, so the gzip stream is flushed and
                    // closed before the file is reopened for upload.
                    Log.Info("Created archive file. Uploading...");
                    request.DeviceUDID = this.Settings.DeviceID;
                    try
                    {
                        using (var archiveStream = File.OpenRead(archivePath))
                        {
                            var uploadCts = new CancellationTokenSource(TimeSpan.FromMinutes(10)); // We could send a progress callback instead but we're seeing evidence that slow networks can cause long lived progress streams to die on us.
                            var success = await API.UploadLogsAsync(request, archiveStream, Path.GetFileName(archivePath), uploadCts.Token);

                            Log.Info("Upload was " + (success == true ? "successful" : "unsuccessful") + ".");
                        }
                    }
                    finally
                    {
                        Log.Info("Removing archive file...");
                        // The finally block removes the archive whether the upload succeeds,
                        // fails, or throws.
                        File.Delete(archivePath);
                    }
                }
                catch (Exception e)
                {
                    Log.Warning("An error occurred. This is non-fatal, but should be looked in to. Error: " + e.Message, e);
                }
            });
        }

        /// <summary>
        /// Asks the server for a reboot request and reboots only when any "not before" time has
        /// passed and the server has acknowledged the request. If the time is still in the future,
        /// nothing is done, and a later run checks again.
        /// </summary>
        public async Task CheckForRebootRequestAsync()
        {
            await Task.Run(async () =>
            {
                try
                {
                    Log.Info("Checking server for any reboot request...");
                    var cts = new CancellationTokenSource(TimeSpan.FromSeconds(10));
                    var request = await API.CheckForRebootRequestAsync(Settings.DeviceID, cts.Token);
                    if (request == null)
                    {
                        Log.Info("No reboot request.");
                        return;
                    }

                    Log.Info($"We've got a reboot request, timestamp {request.RequestTimestamp}.");

                    var doReboot = false;
                    // The platform clock check runs before the comparison. Unlike the wrapped
                    // CheckSystemClockAccuracyAsync above, an exception here goes to the outer
                    // catch and ends this run without rebooting.
                    if (request.NotBeforeTimestamp != null)
                    {
                        Log.Info("Reboot request has a 'not before' timestamp. Making sure our system clock is accurate.");
                        await PlatformService.CheckSystemClockAccuracyAsync(Log, API);

                        Log.Info("Checking the 'not before' timestamp against current time...");
                        // Uses local current time against the stored offset timestamp. For
                        // example, not-before 02:00 with now 01:59 means no reboot this run.
                        if (DateTimeOffset.Now >= request.NotBeforeTimestamp.Value)
                        {
                            Log.Info("Reboot request 'not before' timestamp is in the past. We can reboot now.");
                            doReboot = true;
                        }
                        else
                        {
                            Log.Info("Reboot request 'not before' timestamp is in the future. Maybe next time.");
                        }
                    }
                    else
                    {
                        Log.Info("Reboot request has no 'not before' timestamp. We can reboot now.");
                        doReboot = true;
                    }
                    if (doReboot)
                    {
                        Log.Info("Acknowledging reboot request...");
                        var ackCts = new CancellationTokenSource(TimeSpan.FromSeconds(10));
                        // If the acknowledgement returns anything but true, the method ends
                        // without rebooting.
                        if (await API.AcknowledgeRebootRequestAsync(request.ID, ackCts.Token) == true)
                        {
                            Log.Info("Reboot request successfully acknowledged. Triggering reboot.");

                            try
                            {
                                // A reboot failure is logged as an error on its own, separately
                                // from the general warning path.
                                await this.PlatformService.RebootDeviceAsync(this.Log, TimeSpan.FromSeconds(10));
                            } catch (Exception e)
                            {
                                Log.Error($"Failed to trigger reboot: '{e.Message}'.", e);
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    Log.Warning("An error occurred. This is non-fatal, but should be looked in to. Error: " + e.Message, e);
                }
            });
        }

        /// <summary>
        /// Decides playback from three inputs: whether a schedule exists, whether it is active now,
        /// and how the schedule's current timeblock compares with the engine's. No schedule leads
        /// to one-time initial playback. An inactive schedule stops the player unless the user
        /// interacted recently. An active schedule either switches to a new timeblock, queues
        /// play-all after a timeblock ends, or starts play-all if nothing is playing.
        /// </summary>
        public async Task CheckPlaybackActiveScheduleAsync()
        {
            await Task.Run(async () =>
            {
                var tag = "[Playback Schedule Task]";
                Log.Info($"{tag} Beginning active-schedule and timeblock-schedule check...");

                // An unknown store time zone is passed on as an empty string to every
                // GetActiveTimeblock call.
                var timeZone = Account.Store?.TimeZone ?? string.Empty;
                // Without configuration the player is left untouched. The helpers below depend on
                // this check, because they read Settings.Configuration without null checks.
                if (Settings.Configuration == null)
                {
                    Log.Warning($"{tag} Configuration not loaded.");
                    return;
                }

                var activeSchedule = Settings.Configuration.PlaybackActiveSchedule;
                var wasActiveScheduleEmpty = activeSchedule == null;

                var now = DateTimeOffset.Now;
                // A null schedule yields false here, but the branch below tests
                // wasActiveScheduleEmpty first, so that case goes to initial playback rather than
                // to stopping.
                var isActive = activeSchedule?.IsActive(now, Log) ?? false;

                if (wasActiveScheduleEmpty)
                {
                    // For whatever reason, there is no active schedule, and we need to kick off initial playback.
                    Log.Info($"{tag} There is no active schedule, so either it hasn't loaded yet or it doesn't exist.");
                    this.StartInitialPlayback();
                }
                else if (isActive)
                {
                    // We should be playing
                    Log.Info($"{tag} According to the active-schedule, the player should be playing.");
                    Log.Info($"{tag} Now checking the timeblock-schedule...");
                    // Each helper re-reads the schedule's timeblock and compares it with the
                    // engine's. Entered needs no engine block, changed needs one, and left needs
                    // no schedule block, so at most one of the three is true.
                    var enteredTimeblock = this.HaveWeEnteredTimeblock();
                    var changedTimeblock = this.HaveWeChangedTimeblock();
                    var leftTimeblock = this.HaveWeLeftTimeblock();

                    // This value feeds only the log line below; the branch that acts on it fetches
                    // the timeblock again.
                    var activeTimeblock = activeSchedule.GetActiveTimeblock(DateTimeOffset.Now, timeZone, this.Log);
                    Log.Info($"{tag} Entered/Changed/Left timeblock: {enteredTimeblock}/{changedTimeblock}/{leftTimeblock}");
                    Log.Info($"{tag} Current timeblock: {(activeTimeblock == null ? "none" : $"{activeTimeblock}")}");

                    if (enteredTimeblock || changedTimeblock)
                    {
                        // Have we entered or changed a timeblock?
                        Log.Info($"{tag} We have entered or changed to a new timeblock, now setting the songs in the timeblock to be the active playlist...");
                        var timeblockSchedule = activeSchedule.GetActiveTimeblock(DateTimeOffset.Now, timeZone, this.Log);
                        if (timeblockSchedule != null)
                        {
                            // GetActiveTimeblock returns a nullable tuple; its first item is the
                            // timeblock handed to the engine.
                            await this.PlayActiveTimeblockForActiveSchedule(timeblockSchedule.Value.Item1);
                        }
                    }
                    else if (leftTimeblock && PlaybackEngine.Instance.IsPlaying)
                    {
                        // Have we left a timeblock while the player is playing? Can happen when stopping a timeblock manually from the API server
                        Log.Info($"{tag} We have left a timeblock, now attempting to play all...");
                        this.QueuePlayAllAfterEndOfTimeblock();
                    }
                    else if (PlaybackEngine.Instance.IsPlaying)
                    {
                        Log.Info($"{tag} According to the timeblock-schedule, we haven't entered or left a timeblock, the active-schedule says we should be playing and we are, so nothing to do.");
                    }
                    else
                    {
                        // We should be playing according to both the active-schedule and the timeblock-schedule, but the player is not doing anything.
                        Log.Info($"{tag} According to the timeblock-schedule, we haven't entered or left a timeblock, the active-schedule says we should be playing and the player is NOT playing. Attempting to play all...");
                        // The engine is idle, possibly only between tracks, so this path waits and
                        // re-checks before starting play-all.
                        await PlayAllForActiveSchedule();
                    }
                }
                else
                {
                    // We should not be playing. Stop the player, if possible.
                    Log.Info($"{tag} The active-schedule says we should not be playing. Sending stop event to player...");
                    StopPlayerForActiveSchedule();
                }

            });
        }

        /// <summary>
        /// Starts play-all only if it has never been started here and the engine is not playing. An
        /// empty library leaves the flag false, so the next schedule check tries again.
        /// </summary>
        void StartInitialPlayback()
        {
            var tag = $"[Playback Schedule Task]";
            if (!this.postLoginPlaybackStarted && !PlaybackEngine.Instance.IsPlaying)
            {
                Log.Info($"{tag} postLoginPlaybackStarted is false, so:");
                Log.Info($"{tag} Starting initial playback...");

                var playAllPlaylist = MediaLibrary.CreatePlayAllPlaylist();
                if (playAllPlaylist.Items.Count > 0)
                {
                    Log.Info($"{tag} This is the first attempt to start playback after logging in, and there is no active schedule, triggering intial playback once.");
                    this.postLoginPlaybackStarted = true;
                    PlaybackEngine.Instance.SetPlaylist(new NowPlayingPlaylist(playAllPlaylist.Name, playAllPlaylist.Items, false, true, true));
                }
                else
                {
                    Log.Warning($"{tag} Player has been triggered post-login, but there is nothing to play. New install? Try again next time...");
                }
            }
            else
            {
                Log.Debug($"{tag} Checked whether we needed to start playback, but there is no active schedule, and we have already kicked off the initial playback at least once, so nothing to do. ");
            }
        }

        /// <summary>
        /// Stops the engine only if it is playing and the last user interaction is more than one
        /// hour old. For example, an interaction 40 minutes ago keeps playback going; one 61
        /// minutes ago allows the stop.
        /// </summary>
        void StopPlayerForActiveSchedule()
        {
            var tag = "[Playback Schedule Task]";
            var lastUserInteraction = PlaybackEngine.Instance.LastUserInteractionTimestamp;
            var okToInterrupt = lastUserInteraction < DateTimeOffset.Now.AddHours(-1);

            if (!PlaybackEngine.Instance.IsPlaying)
            {
                Log.Info($"{tag} Player is not playing, nothing to do.");
                return;
            }

            if (okToInterrupt == true)
            {
                Log.Info($"{tag} Player is playing, but according to the schedule it should be stopped. No user interaction since {lastUserInteraction}, so OK to stop.");
                PlaybackEngine.Instance.Stop();
            }
            else
            {
                Log.Info($"{tag} Player is playing, but according to the schedule it should be stopped. However, there's recent user interaction ({lastUserInteraction}), so user wins.");
            }
        }

        /// <summary>
        /// The first call waits 5 seconds and calls itself once with isRetry true. The retry
        /// recomputes the one-hour interaction rule and sets play-all, without checking IsPlaying
        /// again. The retry branch never recurses, so there are at most two passes.
        /// </summary>
        async Task PlayAllForActiveSchedule(bool isRetry = false)
        {
            var tag = "[Playback Schedule Task]";
            var lastUserInteraction = PlaybackEngine.Instance.LastUserInteractionTimestamp;
            var okToInterrupt = lastUserInteraction < DateTimeOffset.Now.AddHours(-1);

            var shouldPlayNow = okToInterrupt;

            // If we haven't recently interacted and we should be playing, start the play all playlist.
            if (shouldPlayNow == true)
            {
                if (isRetry == true)
                {
                    Log.Info($"{tag} Player is paused, but according to the schedule it should be playing. No user interaction since {lastUserInteraction}, so OK to play.");
                    // this will set a new PlayAll playlist, only if it is different to the current.
                    var playListData = MediaLibrary.CreatePlayAllPlaylist();
                    var playAll = playListData.Items;
                    if (playAll.Count > 0)
                    {
                        PlaybackEngine.Instance.SetPlaylist(new NowPlayingPlaylist(playListData.Name, playAll, false, true, true));
                    }
                    else
                    {
                        Log.Warning($"{tag} Player has been triggered via the schedule, but there is nothing to play. New install? Try again next time...");
                    }
                }
                else
                {
                    // this is the first pass at campaign start and things might be still loading, ie its in between songs, no song or stopped.
                    var timeToSleep = TimeSpan.FromSeconds(5);
                    Log.Info($"{tag} Player is paused, but according to the schedule it should be playing. It's possible that the player state is currently 'between tracks', so retrying again in {timeToSleep.TotalSeconds} seconds.");
                    await Task.Delay(timeToSleep);
                    // play() will be called again on retry
                    await this.PlayAllForActiveSchedule(true);
                }
            }
            else
            {
                Log.Info($"{tag} Player is paused, but according to the schedule it should be playing. However, there's recent user interaction ({lastUserInteraction}), so user wins.");
            }
        }

        /// <summary>
        /// Unlike the other play-all paths, this one passes startPlaying false and
        /// playAfterListFinishes true to the engine, so the new list waits behind the current one.
        /// </summary>
        void QueuePlayAllAfterEndOfTimeblock(bool isRetry = false)
        {
            var tag = "[Playback Schedule Task]";
            Log.Info($"{tag} Timeblock ended. Queueing up PlayAll playlist.");
            // this will set a new PlayAll playlist, only if it is different to the current.
            var playAllPlaylist = MediaLibrary.CreatePlayAllPlaylist();
            var playAll = playAllPlaylist.Items;
            if (playAll.Count > 0)
            {
                var playlist = new NowPlayingPlaylist(playAllPlaylist.Name, playAll, false, true, true);
                PlaybackEngine.Instance.SetPlaylist(playlist, startPlaying: false, playAfterListFinishes: true);
            }
            else
            {
                Log.Warning($"{tag} Attempted to play all after timeblock finished, however there were no songs to play.");
            }
        }

        /// <summary>
        /// Runs the engine's timeblock playlist switch on a thread-pool thread and awaits it.
        /// </summary>
        async Task PlayActiveTimeblockForActiveSchedule(tordaVel.API.Models.ActiveSchedule.TimeblockItem timeblock)
        {
            await Task.Run(() =>
            {
                PlaybackEngine.Instance.SetPlaylistFromTimeblock(timeblock);
            });
        }

        private bool HaveWeEnteredTimeblock()
        {
            var timeZone = Account.Store?.TimeZone ?? string.Empty;
            var activeTimeblock = Settings.Configuration.PlaybackActiveSchedule.GetActiveTimeblock(DateTimeOffset.Now, timeZone);
            // Entered means the schedule has a current timeblock while the engine has none.
            var enteredTimeblock = activeTimeblock?.Item1 != null && PlaybackEngine.Instance.ActiveTimeblock is null;
            return enteredTimeblock;
        }

        private bool HaveWeChangedTimeblock()
        {
            Log.Debug($"Start {nameof(HaveWeChangedTimeblock)}()");
            var timeZone = Account.Store?.TimeZone ?? string.Empty;
            var activeTimeblock = Settings.Configuration.PlaybackActiveSchedule.GetActiveTimeblock(DateTimeOffset.Now, timeZone);
            Log.Debug($"{nameof(activeTimeblock)} = {activeTimeblock}");
            Log.Debug($"PlaybackEngine.Instance.ActiveTimeblock = {PlaybackEngine.Instance.ActiveTimeblock}");

            bool changedTimeblock;
            if (activeTimeblock?.Item1 != null && PlaybackEngine.Instance.ActiveTimeblock != null)
            {
                // Changed means both sides have a timeblock and the engine's value differs from
                // the schedule's by the != operator.
                changedTimeblock = PlaybackEngine.Instance.ActiveTimeblock != activeTimeblock?.Item1;
            } else
            {
                changedTimeblock = false;
            }

            Log.Debug($"End {nameof(HaveWeChangedTimeblock)}()");
            return changedTimeblock;
        }

        private bool HaveWeLeftTimeblock()
        {
            var timeZone = Account.Store?.TimeZone ?? string.Empty;
            var activeTimeblock = Settings.Configuration.PlaybackActiveSchedule.GetActiveTimeblock(DateTimeOffset.Now, timeZone);
            // Left means the schedule has no current timeblock but the engine still holds one.
            var leftTimeblock = activeTimeblock?.Item1 is null && PlaybackEngine.Instance.ActiveTimeblock != null;
            return leftTimeblock;
        }

        public async Task RefreshPlayerConfigurationAsync()
        {
            // Unlike the wrapped tasks above, this has no catch, so exceptions go to the caller;
            // in a recurring loop the StartRecurring catch logs them.
            await this.Account.RefreshPlayerConfigurationAsync(this.Settings.DeviceID);
        }

        public async Task UploadTrackedAnalyticsEventsAsync()
        {
            await this.AnalyticsService.UploadTrackedEventsBatchAsync();
        }

        #region Recurring tasks

        /// <summary>
        /// Maps a job name (the nameof of its main method) to the cancellation source of its
        /// running loop; it is read and written only under a lock on itself.
        /// </summary>
        readonly Dictionary<string, CancellationTokenSource> recurringTasks = new Dictionary<string, CancellationTokenSource>();

        /// <summary>
        /// The schedule is captured when the loop starts, so a new schedule needs another call,
        /// which replaces this loop.
        /// </summary>
        public void StartRecurringMediaLibrarySync(ILogger log, TimeSpan interval, Models.ActiveSchedule schedule)
            => StartRecurring(nameof(SyncMediaLibraryAsync), log, interval, () => SyncMediaLibraryAsync(schedule));

        /// <summary>
        /// Ping and clock check share one loop, registered under the ping method's name.
        /// </summary>
        public void StartRecurringDevicePing(ILogger log, TimeSpan interval)
            => StartRecurring(nameof(SendDevicePingAsync), log, interval, async () =>
            {
                await SendDevicePingAsync();
                await CheckSystemClockAccuracyAsync();
            });

        /// <summary>
        /// The reboot check rides on the log-request loop and its interval.
        /// </summary>
        public void StartRecurringLogRequestCheck(ILogger log, TimeSpan interval)
            => StartRecurring(nameof(CheckForLogRequestAsync), log, interval, async () =>
            {
                await CheckForLogRequestAsync();
                await CheckForRebootRequestAsync();
            });

        public void StartRecurringPlaybackActiveScheduleCheck(ILogger log, TimeSpan interval)
            => StartRecurring(nameof(CheckPlaybackActiveScheduleAsync), log, interval, CheckPlaybackActiveScheduleAsync);

        public void StartRecurringPlayerConfigurationRefresh(ILogger log, TimeSpan interval)
            => StartRecurring(nameof(RefreshPlayerConfigurationAsync), log, interval, RefreshPlayerConfigurationAsync);

        public void StartRecurringTrackedAnalyticsEventsUpload(ILogger log, TimeSpan interval)
            => StartRecurring(nameof(UploadTrackedAnalyticsEventsAsync), log, interval, UploadTrackedAnalyticsEventsAsync);

        /// <summary>
        /// Runs the task now and then every interval, in place of the same task started before, until log-out (when the
        /// account has no user any more).
        /// </summary>
        void StartRecurring(string name, ILogger log, TimeSpan interval, Func<Task> task)
        {
            // The new source is created before the lock, so a replacement never leaves a gap in
            // the registry.
            var cancellation = new CancellationTokenSource();
            lock (recurringTasks)
            {
                // Cancelling the earlier loop takes effect only at its delay or its next loop
                // test, so a run already in progress finishes first.
                if (recurringTasks.TryGetValue(name, out var previous))
                    previous.Cancel();
                recurringTasks[name] = cancellation;
            }

            log.Info($"Running {name} every {interval}.");
            // Fire-and-forget: the caller returns at once and never observes the loop.
            _ = Task.Run(async () =>
            {
                try
                {
                    // Account.User is checked before each run. If it is null at start, the task
                    // never runs and only the stop message is logged.
                    while (!cancellation.IsCancellationRequested && Account.User != null)
                    {
                        try
                        {
                            // The job runs right away and the delay starts after it finishes. So
                            // with a 60-second interval and a 10-second job, runs start about 70
                            // seconds apart.
                            await task();
                        }
                        catch (Exception e)
                        {
                            log.Warning($"{name} failed. This is non-fatal, but should be looked in to. Error: {e.Message}", e);
                        }
                        // Cancellation makes the delay throw OperationCanceledException, which the
                        // outer catch absorbs, ending the loop quietly.
                        await Task.Delay(interval, cancellation.Token);
                    }
                }
                catch (OperationCanceledException)
                {
                }
                log.Info($"Stopped running {name}.");
            });
        }

        #endregion
    }
}
