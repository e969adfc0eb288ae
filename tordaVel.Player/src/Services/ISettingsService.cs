using System;
using tordaVel.Player.Models;

namespace tordaVel.Player.Services
{
    /// <summary>
    /// The player's settings: those kept on the device, the fixed ones, and the account's player configuration.
    /// </summary>
    public interface ISettingsService
    {
        /// <summary>
        /// Identifies this device to the API; made the first time it is asked for, and kept.
        /// </summary>
        string DeviceID { get; }

        /// <summary>
        /// The address of the tordaVel API.
        /// </summary>
        Uri APIBaseURL { get; set; }

        /// <summary>
        /// The log-in the player keeps for the API.
        /// </summary>
        string Username { get; set; }
        string Password { get; set; }

        Version MinApplicationVersion { get; set; }
        Uri ClientLogoImageUri { get; set; }
        byte[] ClientLogoImageData { get; set; }

        /// <summary>
        /// The player configuration of the account that is logged in.
        /// </summary>
        PlayerConfiguration Configuration { get; }

        bool CrossFadingEnabled { get; set; }
        TimeSpan CrossFadeDuration { get; set; }
        bool RepeatEnabled { get; set; }
        bool ShuffleEnabled { get; set; }
        bool VolumeLevellingEnabled { get; set; }
        string AudioCompressorSettingsKey { get; set; }
        /// <summary>
        /// No setter: the player cannot change this flag, nor the other read-only flags below.
        /// </summary>
        bool PlaybackTrackingEnabled { get; }

        bool DebugModeEnabled { get; set; }
        bool FirstLaunchCompleted { get; set; }
        /// <summary>
        /// Null until a sync has been recorded.
        /// </summary>
        DateTimeOffset? LastAutomatedSyncDate { get; set; }

        /// <summary>
        /// Each key for an outside service is followed by the read-only flags that go with it.
        /// </summary>
        string GoogleGeolocationAPIKey { get; set; }
        bool LocationLookupEnabled { get; }
        TimeSpan LocationServicesWait { get; }

        float PhoneFormFactorBreakpoint { get; }

        string AppCenterSecret { get; set; }
        bool AppCenterCrashesEnabled { get; }
        bool AppCenterAnalyticsEnabled { get; }

        string LogDNALoggingIngestionKey { get; set; }
        bool LogDNALoggingEnabled { get; }
        bool FileLoggingEnabled { get; }

        string ReportIssueURL { get; }
        string SignUpURL { get; }
    }
}
