/*
 * Declares the player's background jobs as one awaitable log-request check plus six starters, each
 * given the logger to write to and the interval between runs; only the media library sync starter
 * also receives an ActiveSchedule.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using tordaVel.Player.Models;

namespace tordaVel.Player.Services
{
    /// <summary>
    /// The player's background work, each job once or every so often until log-out.
    /// </summary>
    public interface ITaskRunnerService
    {
        Task CheckForLogRequestAsync();

        void StartRecurringMediaLibrarySync(ILogger log, TimeSpan interval, ActiveSchedule schedule);
        void StartRecurringDevicePing(ILogger log, TimeSpan interval);
        void StartRecurringLogRequestCheck(ILogger log, TimeSpan interval);
        void StartRecurringPlaybackActiveScheduleCheck(ILogger log, TimeSpan interval);
        void StartRecurringPlayerConfigurationRefresh(ILogger log, TimeSpan interval);
        void StartRecurringTrackedAnalyticsEventsUpload(ILogger log, TimeSpan interval);
    }
}
