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
        Task SendDevicePingAsync();
        Task CheckSystemClockAccuracyAsync();
        Task SyncMediaLibraryAsync(ActiveSchedule schedule);
        Task CheckForLogRequestAsync();
        Task CheckForRebootRequestAsync();
        Task CheckPlaybackActiveScheduleAsync();
        Task RefreshPlayerConfigurationAsync();
        Task UploadTrackedAnalyticsEventsAsync();

        void StartRecurringMediaLibrarySync(ILogger log, TimeSpan interval, ActiveSchedule schedule);
        void StartRecurringDevicePing(ILogger log, TimeSpan interval);
        void StartRecurringLogRequestCheck(ILogger log, TimeSpan interval);
        void StartRecurringPlaybackActiveScheduleCheck(ILogger log, TimeSpan interval);
        void StartRecurringPlayerConfigurationRefresh(ILogger log, TimeSpan interval);
        void StartRecurringTrackedAnalyticsEventsUpload(ILogger log, TimeSpan interval);
    }
}
