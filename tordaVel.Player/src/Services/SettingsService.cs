/*
 * Holds the player's settings: fixed values as constant properties, and the rest read from and
 * written to the device settings store on every access, each under its property name as the key.
 * Nothing is cached, so a setter's value is what the next get returns. Configuration is not stored
 * here but fetched from the account service on each read, and DeviceID is created on its first
 * read and kept from then on.
 */
using System;
using System.Globalization;
using tordaVel.Player.Models;

namespace tordaVel.Player.Services
{
    public class SettingsService : ISettingsService
    {
        #region Fixed values

        /// <summary>
        /// Used by APIBaseURL whenever the store has no value of its own.
        /// </summary>
        public const string ProductionAPIBaseURL = "https://v2.api.music-service.example/";

        public bool PlaybackTrackingEnabled => true;
        public bool LocationLookupEnabled => true;
        public TimeSpan LocationServicesWait => TimeSpan.FromSeconds(10);
        public float PhoneFormFactorBreakpoint => 600;
        public bool FileLoggingEnabled => true;
        public string ReportIssueURL => "https://music-service.example/support/report-issue";
        public string SignUpURL => "https://music-service.example/sign-up";

        // Each of these services runs once its key is set.
        public bool AppCenterCrashesEnabled => !string.IsNullOrWhiteSpace(AppCenterSecret);
        /// <summary>
        /// Both flags follow the same secret, so they switch on and off together.
        /// </summary>
        public bool AppCenterAnalyticsEnabled => !string.IsNullOrWhiteSpace(AppCenterSecret);
        public bool LogDNALoggingEnabled => !string.IsNullOrWhiteSpace(LogDNALoggingIngestionKey);

        #endregion

        readonly IDeviceSettingsProvider store;
        /// <summary>
        /// Used only to find the account service when Configuration is read.
        /// </summary>
        readonly IServiceProvider services;
        /// <summary>
        /// Keeps two threads reading DeviceID for the first time from each making and storing a
        /// different ID.
        /// </summary>
        readonly object deviceIDLock = new object();

        public SettingsService(IDeviceSettingsProvider store, IServiceProvider services)
        {
            this.store = store;
            this.services = services;
        }

        /// <summary>
        /// Resolved on every read; null when no IAccountService is registered or it has no
        /// configuration, which the media library sync treats as high quality audio off.
        /// </summary>
        public PlayerConfiguration Configuration => (services.GetService(typeof(IAccountService)) as IAccountService)?.Configuration;

        public string DeviceID
        {
            get
            {
                lock (deviceIDLock)
                {
                    var deviceID = store.GetString(nameof(DeviceID), false, null);
                    if (deviceID == null)
                    {
                        // A new GUID in upper case, stored at once so every later read returns the
                        // same ID.
                        deviceID = Guid.NewGuid().ToString().ToUpperInvariant();
                        store.SetString(nameof(DeviceID), false, deviceID);
                    }
                    return deviceID;
                }
            }
        }

        public Uri APIBaseURL
        {
            // Falls back to the production URL when nothing is stored; a stored string that is not
            // an absolute URI makes new Uri throw.
            get => new Uri(store.GetString(nameof(APIBaseURL), false, ProductionAPIBaseURL));
            set => store.SetString(nameof(APIBaseURL), false, value?.AbsoluteUri);
        }

        public string Username
        {
            get => store.GetString(nameof(Username), true, null);
            set => store.SetString(nameof(Username), true, value);
        }

        public string Password
        {
            get => store.GetString(nameof(Password), true, null);
            set => store.SetString(nameof(Password), true, value);
        }

        public Version MinApplicationVersion
        {
            // A missing or unparsable value reads as null rather than failing.
            get => Version.TryParse(store.GetString(nameof(MinApplicationVersion), false, null), out var version) ? version : null;
            set => store.SetString(nameof(MinApplicationVersion), false, value?.ToString());
        }

        public Uri ClientLogoImageUri
        {
            get => store.GetString(nameof(ClientLogoImageUri), false, null) is string uri ? new Uri(uri) : null;
            set => store.SetString(nameof(ClientLogoImageUri), false, value?.AbsoluteUri);
        }

        public byte[] ClientLogoImageData
        {
            // The bytes go into the string store as Base64 and are decoded on each read; null is
            // stored as null and reads back as null.
            get => store.GetString(nameof(ClientLogoImageData), false, null) is string data ? Convert.FromBase64String(data) : null;
            set => store.SetString(nameof(ClientLogoImageData), false, value == null ? null : Convert.ToBase64String(value));
        }

        public bool CrossFadingEnabled
        {
            get => store.GetBool(nameof(CrossFadingEnabled), false).Value;
            set => store.SetBool(nameof(CrossFadingEnabled), value);
        }

        public TimeSpan CrossFadeDuration
        {
            // Stored as seconds; five seconds until set.
            get => TimeSpan.FromSeconds(store.GetDouble(nameof(CrossFadeDuration), 5).Value);
            set => store.SetDouble(nameof(CrossFadeDuration), value.TotalSeconds);
        }

        public bool RepeatEnabled
        {
            get => store.GetBool(nameof(RepeatEnabled), false).Value;
            set => store.SetBool(nameof(RepeatEnabled), value);
        }

        public bool ShuffleEnabled
        {
            get => store.GetBool(nameof(ShuffleEnabled), false).Value;
            set => store.SetBool(nameof(ShuffleEnabled), value);
        }

        public bool VolumeLevellingEnabled
        {
            // Unlike the other switches here, volume levelling is on until turned off.
            get => store.GetBool(nameof(VolumeLevellingEnabled), true).Value;
            set => store.SetBool(nameof(VolumeLevellingEnabled), value);
        }

        public string AudioCompressorSettingsKey
        {
            get => store.GetString(nameof(AudioCompressorSettingsKey), false, null);
            set => store.SetString(nameof(AudioCompressorSettingsKey), false, value);
        }

        public bool DebugModeEnabled
        {
            get => store.GetBool(nameof(DebugModeEnabled), false).Value;
            set => store.SetBool(nameof(DebugModeEnabled), value);
        }

        public bool FirstLaunchCompleted
        {
            get => store.GetBool(nameof(FirstLaunchCompleted), false).Value;
            set => store.SetBool(nameof(FirstLaunchCompleted), value);
        }

        public DateTimeOffset? LastAutomatedSyncDate
        {
            // Written in the round-trip "o" format under the invariant culture and parsed back
            // with RoundtripKind, so the same instant and offset come back; anything unparsable
            // reads as null.
            get => DateTimeOffset.TryParse(store.GetString(nameof(LastAutomatedSyncDate), false, null), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out var date) ? date : (DateTimeOffset?)null;
            set => store.SetString(nameof(LastAutomatedSyncDate), false, value?.ToString("o", CultureInfo.InvariantCulture));
        }

        public string GoogleGeolocationAPIKey
        {
            get => store.GetString(nameof(GoogleGeolocationAPIKey), false, null);
            set => store.SetString(nameof(GoogleGeolocationAPIKey), false, value);
        }

        public string AppCenterSecret
        {
            // A blank or whitespace value turns both AppCenterCrashesEnabled and
            // AppCenterAnalyticsEnabled off.
            get => store.GetString(nameof(AppCenterSecret), false, null);
            set => store.SetString(nameof(AppCenterSecret), false, value);
        }

        public string LogDNALoggingIngestionKey
        {
            get => store.GetString(nameof(LogDNALoggingIngestionKey), false, null);
            set => store.SetString(nameof(LogDNALoggingIngestionKey), false, value);
        }
    }
}
