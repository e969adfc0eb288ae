/*
 * Declares the tordaVel API calls the player makes. They cover device upkeep (pings, updates,
 * server time, logs, reboots), login and account lookup, licence, store and configuration,
 * playlists and media download, jukebox and playback tracking, and email. Every call except the
 * two credential methods is asynchronous and takes a CancellationToken. Credentials bound with
 * BindCredentials stay in force until RemoveCredentials.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using tordaVel.API.Models;
using tordaVel.Player.Models;
using License = tordaVel.API.Models.License;
using Subscription = tordaVel.API.Models.Subscription;
using Store = tordaVel.API.Models.Store;
using PlayerConfiguration = tordaVel.API.Models.PlayerConfiguration;
using TrackedEvent = tordaVel.API.Models.TrackedEvent;

namespace tordaVel.Player.Services
{
    /// <summary>
    /// The tordaVel API, as the player uses it.
    /// </summary>
    public interface IAPIClient
    {
        Uri BaseURL { get; }

        string UserAgent { get; }

        /// <summary>
        /// Sends the username and password with every call from now on.
        /// </summary>
        void BindCredentials(string username, string password);

        /// <summary>
        /// Undoes BindCredentials, so calls from then on go without the username and password.
        /// </summary>
        void RemoveCredentials();

        Task UpdateDevicePingAsync(DevicePing ping, CancellationToken cancellationToken);
        Task<PlayerUpdateInfo> GetPlayerUpdateInfoAsync(string deviceUDID, int currentAppRevision, CancellationToken cancellationToken);
        /// <summary>
        /// DevicePingService gives this call ten seconds and builds the ping without the server
        /// time when it fails.
        /// </summary>
        Task<DateTimeOffset> GetServerTimestampAsync(CancellationToken cancellationToken);
        Task<DeviceLogRequest> CheckForLogRequestAsync(string deviceUDID, CancellationToken cancellationToken);
        /// <summary>
        /// Sends the log data stream under the given name, together with a request obtained from
        /// CheckForLogRequestAsync.
        /// </summary>
        Task<bool> UploadLogsAsync(DeviceLogRequest logRequest, Stream logDataStream, string logDataName, CancellationToken cancellationToken);
        Task<DeviceRebootRequest> CheckForRebootRequestAsync(string deviceUDID, CancellationToken cancellationToken);
        /// <summary>
        /// Takes the numeric ID of a reboot request, not the device UDID.
        /// </summary>
        Task<bool> AcknowledgeRebootRequestAsync(int requestID, CancellationToken cancellationToken);

        Task<LoginAttempt> SaveLoginAttemptAsync(LoginAttempt loginAttempt, CancellationToken cancellationToken);
        Task<ClientUser> GetClientUserWithCredentialsAsync(string username, string password, CancellationToken cancellationToken);

        /// <summary>
        /// A token for the client user, or null when the API refuses the username and password.
        /// </summary>
        Task<string> GenerateClientUserAuthenticationTokenAsync(string username, string password, CancellationToken cancellationToken);
        Task<License> GetLicenseForDeviceAsync(string deviceUDID, CancellationToken cancellationToken);
        Task<Subscription> GetSubscriptionForClientAsync(int clientID, CancellationToken cancellationToken);
        Task<bool> IsSubscriptionCurrentAsync(int subscriptionID, CancellationToken cancellationToken);
        Task<Store> GetStoreForDeviceAsync(string deviceUDID, CancellationToken cancellationToken);
        Task<Store> SaveStoreAsync(Store store, CancellationToken cancellationToken);
        Task LinkLicenseToStoreAsync(int licenseID, int storeID, CancellationToken cancellationToken);
        Task<PlayerConfiguration> GetPlayerConfigurationForDeviceAsync(string deviceID, CancellationToken cancellationToken);
        Task<Stream> GetClientLogoAsync(int clientID, ClientLogoType type, int width, int height, CancellationToken cancellationToken);
        Task UpdateLocationForDeviceAsync(string deviceUDID, double latitude, double longitude, double locationAccuracy, CancellationToken cancellationToken);

        /// <summary>
        /// The device's available storage and its high-quality audio choice are sent with the
        /// request.
        /// </summary>
        Task<IEnumerable<SubscriptionPlaylist>> GetPlaylistsAsync(string deviceUDID, long availableStorageInBytes, bool highQualityAudioEnabled, CancellationToken cancellationToken);
        /// <summary>
        /// AudioMediaDownloadService passes a fresh .part stream and rewinds it afterwards to hash
        /// it. A cancellation is expected to surface as OperationCanceledException; any other
        /// exception makes that service skip the item.
        /// </summary>
        Task DownloadMediaAsync(string deviceID, string audioMediaID, FileStream outputFileStream, CancellationToken cancellationToken, Action<ProgressInfo<long>> progressHandler);

        Task SetUpcomingJukeboxSongsForDeviceAsync(string deviceUDID, IEnumerable<UpcomingSong> upcomingSongs, CancellationToken cancellationToken);
        Task<JukeboxSongRequest[]> GetJukeboxSongRequestsForDeviceAsync(string deviceUDID, CancellationToken cancellationToken);
        Task AddPlaybackEventForDeviceAsync(string deviceUDID, PlaybackEvent playbackEvent, CancellationToken cancellationToken);
        Task TrackEventsForDeviceAsync(string deviceUDID, TrackedEvent[] trackedEvents, CancellationToken cancellationToken);

        Task SendTordaVelEmailAsync(string subject, string bodyHTML, string fromAddress, string fromName, CancellationToken cancellationToken);
    }
}
