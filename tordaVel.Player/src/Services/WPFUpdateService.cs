/*
 * Asks the API for a Windows player update and passes the resulting feed to WinSparkle, which
 * shows its own update UI. Once a non-mandatory update has been handed over, this instance reports
 * no further updates.
 */
using Microsoft.Extensions.Logging;
using tordaVel.API;
using tordaVel.API.Models;
using tordaVel.Player.Models;
using tordaVel.Player.Services;
using System;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

namespace tordaVel.Player.Services
{
    class WPFUpdateService : IUpdateService
    {
        private bool nonMandatoryUpdateProcessed;

        public WPFUpdateService(ILogger<WPFUpdateService> log, IUIApplication application, IAPIClient api)
        {
            Log = log;
            Application = application;
            API = api;
        }

        ILogger Log { get; }

        IUIApplication Application { get; }

        IAPIClient API { get; }

        public async Task<IUpdateInfo> CheckForUpdateAsync(string deviceID, int currentRevision)
        {
            // The flag is set by ProcessUpdateAsync, and returning null here means the caller sees
            // no update.
            if (nonMandatoryUpdateProcessed) return null;

            // The API call is cancelled after 10 seconds.
            using var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(10));
            var updateInfo = await this.API.GetPlayerUpdateInfoAsync(deviceID, currentRevision, timeout.Token);
            // Only Windows-specific update info is wrapped; any other kind yields null.
            return updateInfo is WindowsPlayerUpdateInfo windowsUpdateInfo ? new WindowsUpdateInfo(windowsUpdateInfo) : null;
        }

        /// <summary>
        /// Returns true only for a mandatory update that reached WinSparkle without an exception. A
        /// missing company attribute or a WinSparkle failure is logged and returns false.
        /// </summary>
        public async Task<bool> ProcessUpdateAsync(IUpdateInfo updateInfo)
        {
            var processed = false;
            try
            {
                Log.Error($"WinSparkle update check initialised with feed URL '{updateInfo.DownloadURL}'");
                string author = ((AssemblyCompanyAttribute)Attribute.GetCustomAttribute(GetType().Assembly, typeof(AssemblyCompanyAttribute))).Company;
                var version = Application.Version;
                WinSparkle.SetAppcastUrl(updateInfo.DownloadURL.AbsoluteUri);
                // The version is passed as Major.Minor.Build, for example 2.3.1, with Revision
                // sent separately as the build version.
                WinSparkle.SetAppDetails(author, "tordaVel", $"{version.Major}.{version.Minor}.{version.Build}");
                WinSparkle.SetAppBuildVersion(version.Revision.ToString());
                WinSparkle.CheckUpdateWithUI();
                nonMandatoryUpdateProcessed = !updateInfo.IsMandatory;
                processed = updateInfo.IsMandatory;
            }
            catch (Exception ex)
            {
                Log.Error("WinSparkle update check failed.", ex);
            }
            await Task.CompletedTask;
            return processed;    // Not quite ready for processing this asynchronously.
        }
    }
}
