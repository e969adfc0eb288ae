/*
 * Adapts the shared V2Client to the player's IAPIClient interface. Most methods forward to the
 * base call of the same or a similar name, and GetContext wraps the caller's CancellationToken in
 * a new RequestContext for each call. The constructor takes the base URL from settings and
 * replaces the user agent with one built from the application, hardware and platform details.
 * GetPlaylistsAsync turns the API's playlists and their JSON item arrays into the player's own
 * playlist and media types. DownloadMediaAsync streams a media file to a caller's file in chunks
 * and reports progress. GetServerTimestampAsync sends its request through a separate client over
 * plain HTTP.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json.Linq;
using tordaVel.API.Client;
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
    /// Gets its transport from V2Client. UserAgent and BaseURL are implemented explicitly, so they
    /// can be reached only through IAPIClient.
    /// </summary>
    public class APIClient : V2Client, IAPIClient
    {
        #region Properties

        private ILogger Log { get; }

        private ISettingsService Settings { get; }

        /// <summary>
        /// Exposes the user agent as its raw string, the form the interface expects.
        /// </summary>
        string IAPIClient.UserAgent => UserAgent.RawValue;

        #endregion

        #region Lifecycle

        public APIClient(ILogger<APIClient> log, IApplication application, IHardwareInfo hardware, IPlatformService platform, ISettingsService settings) 
            : base(settings.APIBaseURL, AppType.TordaVelPlayer)
        {
            Log = log;
            Settings = settings;
            // The base constructor has already run, so UserAgent already holds a value. If Parse
            // returns null, that base value is kept instead of being cleared.
            UserAgent = API.Models.UserAgent.Parse(application.UserAgent(hardware, platform)) ?? UserAgent;
        }

        #endregion

        #region Methods

        public async Task UpdateDevicePingAsync(DevicePing ping, CancellationToken cancellationToken)
        {
            await base.UpdateDevicePingAsync(ping, GetContext(cancellationToken)).ConfigureAwait(false);
        }

        /// <summary>
        /// The interface method has a general name, but it is served by the Windows-specific update
        /// call.
        /// </summary>
        public async Task<PlayerUpdateInfo> GetPlayerUpdateInfoAsync(string deviceUDID, int currentAppRevision, CancellationToken cancellationToken)
        {
            return await base.GetWindowsPlayerUpdateInfoAsync(deviceUDID, currentAppRevision, GetContext(cancellationToken)).ConfigureAwait(false);
        }

        public async Task<DateTimeOffset> GetServerTimestampAsync(CancellationToken cancellationToken)
        {
            // The clock check goes over plain HTTP: a clock that is far off fails the certificate checks of HTTPS.
            var plainURL = new UriBuilder(Settings.APIBaseURL) { Scheme = Uri.UriSchemeHttp, Port = Settings.APIBaseURL.IsDefaultPort ? -1 : Settings.APIBaseURL.Port };
            // This throwaway client only receives the rewritten URL and the app type. It does not
            // carry the user agent that the constructor sets on this instance. For the port: an
            // HTTPS URL on its default port 443 gets -1, so the HTTP scheme falls back to port 80.
            // A custom port such as 8443 is kept as it is.
            var apiClient = new V2Client(plainURL.Uri, AppType.TordaVelPlayer);
            var apiDate = await apiClient.GetServerTimestampAsync(GetContext(cancellationToken)).ConfigureAwait(false);
            return apiDate.Value;
        }

        public async Task<DeviceLogRequest> CheckForLogRequestAsync(string deviceUDID, CancellationToken cancellationToken)
        {
            return await base.CheckForLogRequestAsync(deviceUDID, GetContext(cancellationToken)).ConfigureAwait(false);
        }

        public async Task<bool> UploadLogsAsync(DeviceLogRequest logRequest, Stream logDataStream, string logDataName, CancellationToken cancellationToken)
        {
            return await base.UploadLogsAsync(logRequest, logDataStream, logDataName, GetContext(cancellationToken)).ConfigureAwait(false);
        }

        public async Task<DeviceRebootRequest> CheckForRebootRequestAsync(string deviceUDID, CancellationToken cancellationToken)
        {
            return await base.CheckForRebootRequestAsync(deviceUDID, GetContext(cancellationToken)).ConfigureAwait(false);
        }

        public async Task<bool> AcknowledgeRebootRequestAsync(int requestID, CancellationToken cancellationToken)
        {
            return await base.AcknowledgeRebootRequestAsync(requestID, GetContext(cancellationToken)).ConfigureAwait(false);
        }

        public async Task<LoginAttempt> SaveLoginAttemptAsync(LoginAttempt loginAttempt, CancellationToken cancellationToken)
        {
            return await base.SaveLoginAttemptAsync(loginAttempt, GetContext(cancellationToken)).ConfigureAwait(false);
        }

        public async Task<ClientUser> GetClientUserWithCredentialsAsync(string username, string password, CancellationToken cancellationToken)
        {
            return await base.GetClientUserWithCredentialsAsync(username, password, true, GetContext(cancellationToken)).ConfigureAwait(false);
        }

        public async Task<string> GenerateClientUserAuthenticationTokenAsync(string username, string password, CancellationToken cancellationToken)
        {
            return await base.GenerateClientUserAuthenticationTokenAsync(username, password, GetContext(cancellationToken)).ConfigureAwait(false);
        }

        public async Task<License> GetLicenseForDeviceAsync(string deviceUDID, CancellationToken cancellationToken)
        {
            return await base.GetLicenseForDeviceAsync(deviceUDID, true, true, GetContext(cancellationToken)).ConfigureAwait(false);
        }

        public async Task<Subscription> GetSubscriptionForClientAsync(int clientID, CancellationToken cancellationToken)
        {
            return await base.GetSubscriptionForClientAsync(clientID, true, true, GetContext(cancellationToken)).ConfigureAwait(false);
        }

        public async Task<bool> IsSubscriptionCurrentAsync(int subscriptionID, CancellationToken cancellationToken)
        {
            return await base.IsSubscriptionCurrentAsync(subscriptionID, GetContext(cancellationToken)).ConfigureAwait(false);
        }

        public async Task<Store> GetStoreForDeviceAsync(string deviceUDID, CancellationToken cancellationToken)
        {
            return await base.GetStoreForDeviceAsync(deviceUDID, GetContext(cancellationToken)).ConfigureAwait(false);
        }

        public async Task<Store> SaveStoreAsync(Store store, CancellationToken cancellationToken)
        {
            return await base.SaveStoreAsync(store, GetContext(cancellationToken)).ConfigureAwait(false);
        }

        public async Task LinkLicenseToStoreAsync(int licenseID, int storeID, CancellationToken cancellationToken)
        {
            await base.LinkLicenseToStoreAsync(licenseID, storeID, GetContext(cancellationToken)).ConfigureAwait(false);
        }

        public async Task<PlayerConfiguration> GetPlayerConfigurationForDeviceAsync(string deviceUDID, CancellationToken cancellationToken)
        {
            return await base.GetPlayerConfigurationForDeviceAsync(deviceUDID, GetContext(cancellationToken)).ConfigureAwait(false);
        }

        public async Task<Stream> GetClientLogoAsync(int clientID, ClientLogoType type, int width, int height, CancellationToken cancellationToken)
        {
            return await base.GetClientLogoAsync(clientID, type, width, height, GetContext(cancellationToken)).ConfigureAwait(false);
        }

        public async Task UpdateLocationForDeviceAsync(string deviceUDID, double latitude, double longitude, double locationAccuracy, CancellationToken cancellationToken)
        {
            await base.UpdateLocationForDeviceAsync(deviceUDID, latitude, longitude, locationAccuracy, GetContext(cancellationToken)).ConfigureAwait(false);
        }

        /// <summary>
        /// Pairs with DownloadMediaAsync: each returned item holds the URL, size and hash needed to
        /// fetch and check its file later.
        /// </summary>
        public async Task<IEnumerable<SubscriptionPlaylist>> GetPlaylistsAsync(string deviceUDID, long availableStorageInBytes, bool highQualityAudioEnabled, CancellationToken cancellationToken)
        {
            // Only the available storage goes to the server. The high-quality flag never leaves
            // the client; it only chooses which size and hash fields are copied below.
            var playlists = await base.GetPlaylistsForPlayerAsync(deviceUDID, true, availableStorageInBytes, GetContext(cancellationToken)).ConfigureAwait(false);
            // The outer Select is lazy. Playlists are built each time the returned sequence is
            // enumerated, so a caller that enumerates twice gets fresh objects and repeats the
            // JSON parsing.
            return playlists.Select(apiPlaylist =>
            {
                // Each playlist gets its own counter. It is captured by the inner lambda and gives
                // every item its position.
                var playlistTrack = 0;
                // Extra is read dynamically. The items member must be a JArray, or the cast below
                // throws.
                var playlistItems = ((dynamic) apiPlaylist.Extra).items;
                var audioMedia = ((JArray) playlistItems).Select(mediaItemJSON =>
                {
                    playlistTrack++;
                    // Each item's JSON is turned back into text and deserialised as AudioMedia,
                    // using the same app type and user agent as this client.
                    var apiAudioMedia = Model.Deserialise<AudioMedia>(mediaItemJSON.ToString(), AppType.TordaVelPlayer, UserAgent);
                    // Songs become UndownloadedSubscriptionSong, and missing nullable year, track
                    // and tempo values fall back to 0. Any other media type becomes an
                    // advertisement, so a non-song item never carries song metadata.
                    var appPlaylistMedia = apiAudioMedia is Song song ? new UndownloadedSubscriptionSong
                    {
                        Artist = song.Artist ?? Strings.MissingMetadataString,
                        Album = song.Album,
                        Year = song.Year ?? default,
                        AlbumTrack = song.Track ?? default,
                        Composers = song.RecordCompany,
                        BeatsPerMinute = song.BeatsPerMinute ?? default,
                        IsCompilation = song.IsPartOfCompilation,
                        Genres = song.Genres.ToList()

                    } : (BaseSubscriptionAudioMedia)new UndownloadedSubscriptionAdvertisement();

                    // The URL comes from the item's Extra data, not from a typed field. If it is
                    // missing or malformed, the Uri constructor or the cast throws.
                    appPlaylistMedia.URL = new Uri((string)((dynamic)apiAudioMedia.Extra).url);
                    appPlaylistMedia.Title = apiAudioMedia.Title ?? Strings.MissingMetadataString;
                    // The API duration is read as seconds. For example, 215.5 becomes 3 minutes
                    // 35.5 seconds.
                    appPlaylistMedia.Duration = TimeSpan.FromSeconds(apiAudioMedia.Duration);
                    appPlaylistMedia.VolumeOffset = (float)apiAudioMedia.VolumeOffset;
                    // The counter is incremented before it is used, so positions start at 1. A
                    // three-item playlist is numbered 1, 2, 3 in JSON order.
                    appPlaylistMedia.PlaylistTrack = playlistTrack;
                    // The 256 size and hash must be copied together. A size from one encoding
                    // paired with a hash from the other would break any later check of the
                    // downloaded file.
                    if (highQualityAudioEnabled)
                    {
                        appPlaylistMedia.FileSize = apiAudioMedia.FileSize256;
                        appPlaylistMedia.FileHash = apiAudioMedia.FileHash256;
                    }
                    else
                    {
                        appPlaylistMedia.FileSize = apiAudioMedia.FileSize;
                        appPlaylistMedia.FileHash = apiAudioMedia.FileHash;
                    }
                    return appPlaylistMedia;
                });
                SubscriptionPlaylist playlist;
                // The advertisement flag is checked first. A playlist marked both as
                // advertisements and as recurrent therefore becomes an AdvertisementsPlaylist.
                if ((bool)((dynamic)apiPlaylist.Extra).isAdvertisements)
                {
                    playlist = new AdvertisementsPlaylist();
                }
                else if ((bool)((dynamic)apiPlaylist.Extra).isRecurrent)
                {
                    playlist = new RecurrentPlaylist();
                }
                else
                {
                    playlist = new SubscriptionPlaylist();
                }
                // The key adds a fixed prefix to the API ID. For example, ID 42 gives
                // "TordaVel-42".
                playlist.Key = $"TordaVel-{apiPlaylist.ID}";
                playlist.Name = apiPlaylist.Name;
                playlist.IsAggregate = (bool)((dynamic) apiPlaylist.Extra).isAggregate;
                playlist.SortOrder = (int)((dynamic) apiPlaylist.Extra).sortOrder;
                // ToList runs the inner projection at this point, once per playlist. Item
                // deserialisation errors surface here, and the track counter is consumed exactly
                // once.
                playlist.Items = audioMedia.Select<BaseSubscriptionAudioMedia, IAudioMedia>(i => i).ToList();
                return playlist;
            });
        }

        public async Task DownloadMediaAsync(string deviceID, string audioMediaID, FileStream outputFileStream, CancellationToken cancellationToken, Action<ProgressInfo<long>> progressHandler)
        {
            // This lookup gets no RequestContext, so the cancellation token only takes effect from
            // the HTTP request onward.
            var downloadURL = await base.GetDownloadableAudioURLForDeviceAsync(audioMediaID, deviceID).ConfigureAwait(false);
            // A new HttpClient is created and disposed for each download.
            using (var client = new HttpClient())
            {
                // The device ID goes along as a header on the file request itself, not only on the
                // URL lookup.
                client.DefaultRequestHeaders.Add("X-UDID", deviceID);
                // With ResponseHeadersRead the body is not buffered into memory. This 100 KiB
                // value also sets the size of the read buffer below.
                client.MaxResponseContentBufferSize = 102400L;
                // The call returns once the headers arrive, so large files are streamed instead of
                // being loaded whole.
                using (var response = await client.GetAsync(downloadURL, HttpCompletionOption.ResponseHeadersRead, cancellationToken))
                {
                    // Any non-success status is logged and then thrown as a plain Exception that
                    // carries the numeric code, for example 404.
                    if (!response.IsSuccessStatusCode)
                    {
                        var error = $"The download returned with HTTP status code {(int)response.StatusCode}";
                        Log.Error(error);
                        throw new Exception(error);
                    } 
                    using (var responseContent = response.Content)
                    {
                        // When the response has no Content-Length, Total is -1, so progress
                        // handlers must allow for an unknown total.
                        var totalBytes = responseContent.Headers.ContentLength.HasValue ? responseContent.Headers.ContentLength!.Value : -1;
                        using (var responseStream = await responseContent.ReadAsStreamAsync())
                        {
                            var totalRead = 0L;
                            var buffer = new byte[client.MaxResponseContentBufferSize];
                            var moreToRead = true;
                            do
                            {
                                // Cancellation is checked once per chunk, as well as being passed
                                // to ReadAsync.
                                cancellationToken.ThrowIfCancellationRequested();
                                // A read returns at most 102400 bytes and may return fewer. A
                                // return of 0 marks the end of the stream.
                                var read = await responseStream.ReadAsync(buffer, 0, buffer.Length, cancellationToken);
                                if (read == 0)
                                {
                                    moreToRead = false;
                                }
                                else
                                {
                                    // The write is synchronous and goes to the caller's stream.
                                    // This method neither flushes nor disposes that stream, so the
                                    // caller still owns it.
                                    outputFileStream.Write(buffer, 0, read);
                                    totalRead += read;
                                }
                                // Progress is reported after every read, including the final
                                // zero-byte read, so the last report repeats the finished total.
                                // For a 250,000-byte file read in full chunks, the reports are
                                // 102400, 204800, 250000 and 250000.
                                progressHandler(new ProgressInfo<long>
                                {
                                    Completed = totalRead, 
                                    Total = totalBytes
                                });
                            } while (moreToRead);
                        }
                    }
                }
            }
        }

        public async Task SetUpcomingJukeboxSongsForDeviceAsync(string deviceUDID, IEnumerable<UpcomingSong> upcomingSongs, CancellationToken cancellationToken)
        {
            await base.SetUpcomingJukeboxSongsForDeviceAsync(deviceUDID, upcomingSongs, GetContext(cancellationToken)).ConfigureAwait(false);
        }

        public async Task<JukeboxSongRequest[]> GetJukeboxSongRequestsForDeviceAsync(string deviceUDID, CancellationToken cancellationToken)
        {
            // The base result is copied into an array, so the caller gets a fixed snapshot.
            return (await base.GetJukeboxSongRequestsForDeviceAsync(deviceUDID, GetContext(cancellationToken)).ConfigureAwait(false)).ToArray();
        }

        public async Task AddPlaybackEventForDeviceAsync(string deviceUDID, PlaybackEvent playbackEvent, CancellationToken cancellationToken)
        {
            await base.AddPlaybackEventForDeviceAsync(deviceUDID, playbackEvent, GetContext(cancellationToken)).ConfigureAwait(false);
        }

        public async Task TrackEventsForDeviceAsync(string deviceUDID, TrackedEvent[] trackedEvents, CancellationToken cancellationToken)
        {
            await base.TrackEventsForDeviceAsync(deviceUDID, trackedEvents, GetContext(cancellationToken)).ConfigureAwait(false);
        }

        public async Task SendTordaVelEmailAsync(string subject, string bodyHTML, string fromAddress, string fromName, CancellationToken cancellationToken)
        {
            await base.SendTordaVelEmailAsync(subject, bodyHTML, null, new EmailAddress(fromAddress, fromName), null, null, false, GetContext(cancellationToken)).ConfigureAwait(false);
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Every call gets its own context, and that context carries nothing except the token.
        /// </summary>
        private RequestContext GetContext(CancellationToken cancellationToken)
        {
            return new RequestContext {CancellationToken = cancellationToken};
        }

        /// <summary>
        /// Exposes the base class's URL through the interface, the same URL that was passed to the
        /// base constructor from settings.
        /// </summary>
        Uri IAPIClient.BaseURL => BaseURL;

        #endregion
    }
}
