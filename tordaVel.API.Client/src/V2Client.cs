/*
 * Gives callers one async method per remote operation of a JSON-RPC service, plus a few plain HTTP
 * endpoints for binary data. Most public methods build a dictionary of named parameters and pass
 * it to InvokeMethodAsync. That method serialises a request, posts it to the "rpc" path under the
 * base URL, and turns the reply into a typed result or an APIException. Artwork, logos and log
 * uploads go instead through a second HTTPClient that addresses REST-style paths directly. Both
 * clients share the timeout, the app-type header and any bound credentials, so the Timeout setter,
 * BindCredentials and RemoveCredentials always update the pair together.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;

using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Newtonsoft.Json;

using tordaVel.API.Models;
using tordaVel.API.Models.JSONRPC;



namespace tordaVel.API.Client
{
    /// <summary>
    /// The base URL and app type are fixed once the constructor has run. The timeout, user agent
    /// and Authorization header can be changed later, and each change affects requests sent after
    /// it. RPC calls and REST calls from one instance go out with the same header set because both
    /// clients are configured in step.
    /// </summary>
    public class V2Client
    {
        /// <summary>
        /// The default URI for the public production tordaVel API.
        /// </summary>
        public static readonly Uri ProductionBaseURL = new Uri("https://v2.api.service.example/");

        /// <summary>
        /// Used until the UserAgent property is set. Every RPC request is serialised with the
        /// current user agent, and when its RawValue is not null that value is also sent as the
        /// User-Agent header.
        /// </summary>
        public static readonly UserAgent DefaultUserAgent = UserAgent.Parse("tordaVel.API.Client");

        /// <summary>
        /// The default logger, used if one is not supplied by the constructor parameters.
        /// </summary>
        private static readonly NullLogger NullLogger = NullLogger.Instance;



        /// <summary>
        /// Carries only JSON-RPC POSTs to the "rpc" path. Headers set on its DefaultRequestHeaders,
        /// such as X-App-Type and Authorization, go out with every RPC call.
        /// </summary>
        private readonly HTTPClient rpcClient;
        /// <summary>
        /// Used for artwork and logo downloads and for log uploads, whose paths and bodies are not
        /// JSON-RPC. It is configured the same way as rpcClient, so its credentials, app-type
        /// header and timeout match.
        /// </summary>
        private readonly HTTPClient restClient;
        /// <summary>
        /// After construction this always ends with "/". That matters because every request URI is
        /// formed by appending a relative path to its AbsoluteUri text.
        /// </summary>
        private readonly Uri baseURL;
        /// <summary>
        /// Sent as the X-App-Type header on both clients. It is also handed to request
        /// serialisation and response deserialisation on every RPC call.
        /// </summary>
        private readonly AppType appType;
        private readonly JsonSerializer serializer = new JsonSerializer();
        /// <summary>
        /// Starts as DefaultUserAgent. The UserAgent setter refuses null, so only this initial
        /// value or a non-null assignment can be held here.
        /// </summary>
        private UserAgent userAgent = DefaultUserAgent;

        /// <summary>
        /// The operation timeout for individual API calls.
        /// </summary>
        public TimeSpan Timeout
        {
            get => this.timeout;
            // Stores the value and pushes it to both HTTP clients. A later change therefore also
            // governs REST downloads and uploads, not only RPC calls.
            set
            {
                this.timeout = value;
                this.rpcClient.Timeout = value;
                this.restClient.Timeout = value;
            }
        }

        /// <summary>
        /// Field initialisers run before the constructor body, so when the constructor reads
        /// Timeout both clients receive this 100-second default.
        /// </summary>
        private TimeSpan timeout = TimeSpan.FromSeconds(100);

        /// <summary>
        /// Null only if null was passed to the main constructor. Every use goes through ?., so in
        /// that case logging is simply skipped.
        /// </summary>
        private ILogger Log { get; }

        /// <summary>
        /// messageHandler and proxy are passed to both HTTPClient instances alike, and either may
        /// be null. The logger is stored as given, without a null check.
        /// </summary>
        public V2Client(Uri baseURL, AppType appType, ILogger logger, HttpMessageHandler messageHandler = null, IWebProxy proxy = null)
        {
            if (!baseURL.AbsoluteUri.EndsWith("/", StringComparison.OrdinalIgnoreCase))
            {

                // The normalised URI replaces the parameter, so both clients and the stored
                // baseURL use the slash-terminated form.
                baseURL = new Uri(baseURL.AbsoluteUri + "/");
            }

            this.rpcClient = new HTTPClient(baseURL, messageHandler, proxy);
            // appType also travels inside each serialised RPC body. This header repeats it at the
            // HTTP level, including on REST calls, which have no body of their own.
            this.rpcClient.DefaultRequestHeaders.Add("X-App-Type", appType.ToString());

            // Reads the property, which still holds the 100-second field default at this point
            // because nothing has set Timeout yet.
            this.rpcClient.Timeout = Timeout;

            // A separate client built with the same handler and proxy. Its headers are independent
            // of rpcClient's, so every later header change must be made on both, as the credential
            // methods below do.
            this.restClient = new HTTPClient(baseURL, messageHandler, proxy);
            this.restClient.DefaultRequestHeaders.Add("X-App-Type", appType.ToString());
            this.restClient.Timeout = Timeout;

            this.baseURL = baseURL;
            this.appType = appType;

            this.Log = logger;
        }

        /// <summary>
        /// Uses the null logger, so transport failures are rethrown without being logged anywhere.
        /// </summary>
        public V2Client(Uri baseURL, AppType appType) : this(baseURL, appType, NullLogger)
        {

        }

        /// <summary>
        /// Targets ProductionBaseURL, which already ends with a slash, so the normalisation step
        /// leaves it unchanged.
        /// </summary>
        public V2Client(AppType appType) : this(ProductionBaseURL, appType, NullLogger)
        {

        }

        /// <summary>
        /// Returns the slash-terminated form, which may differ from the URI the caller passed in.
        /// </summary>
        public Uri BaseURL => this.baseURL;

        public UserAgent UserAgent
        {
            get => this.userAgent;
            set
            {
                // Rejects null so InvokeMethodAsync always has a user agent to pass to
                // serialisation. A user agent whose RawValue is null is still accepted; then no
                // User-Agent header is added.
                if (value == null)
                {
                    throw new ArgumentNullException(nameof(value), "UserAgent can not be null.");
                }

                this.userAgent = value;
            }
        }


        #region Authentication

        /// <summary>
        /// Configures the V2Client for HTTP Basic authentication, using the provided username and password.
        /// </summary>
        public virtual void BindCredentials(String username, string password)
        {
            // Wraps the pair and forwards to the credentials overload, so both entry points
            // produce exactly the same header.
            this.BindCredentials(new BasicAuthorizationCredentials(username, password));
        }

        public virtual void BindCredentials(BasicAuthorizationCredentials credentials)
        {
            // A null username or password is replaced by an empty string before encoding, so a
            // missing password becomes an empty one rather than an error at this point.
            string encodedCredentials = AuthenticationHelper.EncodeBasicCredentials(credentials.Username ?? "", credentials.Password ?? "");

            // Assigning Authorization on both clients replaces any earlier Basic or Bearer value.
            // Only the most recent BindCredentials call is in effect, and the header goes out on
            // every later request from either client.
            this.rpcClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", encodedCredentials);
            this.restClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", encodedCredentials);
        }

        public virtual void BindCredentials(BearerAuthorizationCredentials credentials)
        {
            // The token is placed in the header as given, with no encoding or null check. Like the
            // Basic overload, it replaces whatever scheme was bound before.
            this.rpcClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", credentials.Token);
            this.restClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", credentials.Token);
        }

        public virtual void RemoveCredentials()
        {
            // Clears the header on both clients. Later calls go out without Authorization until
            // credentials are bound again.
            this.rpcClient.DefaultRequestHeaders.Authorization = null;
            this.restClient.DefaultRequestHeaders.Authorization = null;
        }

        #endregion

        #region Implementation

        /// <summary>
        /// Runs the generic path with Object and discards the result. Operations with no return
        /// value therefore get the same logging, error-object check and APIException handling as
        /// typed ones.
        /// </summary>
        private async Task InvokeMethodAsync(string method, Dictionary<string, object> parameters = null, RequestContext requestContext = null)
        {
            await this.InvokeMethodAsync<Object>(method, parameters, requestContext);
        }

        /// <summary>
        /// Shared core for every RPC call: one POST per call, with no retry. A failure while
        /// sending is logged and rethrown. Otherwise the body is parsed whatever the HTTP status,
        /// and a JSON-RPC error object or an unparsable body becomes an APIException. parameters
        /// may be null, in which case Params is null.
        /// </summary>
        private async Task<T> InvokeMethodAsync<T>(string method, Dictionary<string, object> parameters = null, RequestContext requestContext = null)
        {
            // The dictionary keys become the parameter names the server sees, so every key string
            // in the public methods below must match the server's naming exactly.
            var rpcRequest = new Models.JSONRPC.Request(method)
            {
                Params = parameters
            };

            var rpcHTTPRequest = new HttpRequestMessage(HttpMethod.Post, new Uri(this.BaseURL.AbsoluteUri + "rpc"))
            {
                Content = new StreamContent(rpcRequest.Serialise(this.appType, this.userAgent))
            };
            // StreamContent declares no media type of its own, so the JSON type and UTF-8 charset
            // are set here on the content headers, where HttpClient's header model keeps
            // Content-Type.
            rpcHTTPRequest.Content.Headers.Add("Content-Type", "application/json; charset=utf-8");

            // Checked with ?. even though the setter forbids null. A user agent whose RawValue is
            // null adds no header.
            if (this.userAgent?.RawValue != null)
            {
                rpcHTTPRequest.Headers.Add("User-Agent", this.userAgent.RawValue);
            }

            HttpResponseMessage httpResponse;
            try
            {
                // The cancellation token comes from requestContext when one is given. With no
                // context, the call ends only by completing, failing or reaching the client's
                // Timeout.
                httpResponse = await this.rpcClient
                    .SendAsync(rpcHTTPRequest, requestContext?.CancellationToken ?? CancellationToken.None)
                    .ConfigureAwait(false);
            }
            catch (TaskCanceledException ex)
            {
                // The log entry names the RPC method, so the cancelled call can be identified in
                // the log; the exception then continues to the caller.
                this.Log?.LogError("Task cancelled for RPC method call '" + method + "'.", ex);

                throw ex;
            }
            catch (Exception ex)
            {
                // Any other send failure is logged with its own message and then rethrown, so
                // callers still see the original exception type.
                this.Log?.LogError(ex.Message, ex);

                throw ex;
            }

            // The HTTP status is not checked. An error status whose body holds a JSON-RPC error
            // object is still decoded, so the server's error reaches the caller as an
            // APIException.
            string responseString = await httpResponse.Content.ReadAsStringAsync().ConfigureAwait(false);

            try
            {
                // appType and userAgent are passed to deserialisation as well, mirroring what
                // Serialise received for the request.
                var rpcResponse = Models.JSONRPC.Response<T>.Deserialize<T>(responseString, this.appType, this.userAgent);

                // An error object takes precedence over any result. A reply that carries both
                // still ends in an APIException.
                if (rpcResponse.Error != null)
                {

                    throw new APIException(rpcResponse.Error);
                }

                // With no error, Result is returned exactly as Deserialize produced it.
                return rpcResponse.Result;
            }
            catch (JsonException)
            {

                // A body that is not valid JSON, such as an HTML error page from a proxy, becomes
                // an APIException whose message is the raw body text.
                throw new APIException(new Error() { Message = responseString });
            }
        }

        #endregion



        /// <summary>
        /// Sends the code under the key "referralCode". Like the other wrappers, it adds nothing
        /// beyond naming the parameters and the remote method.
        /// </summary>
        public async Task<Affiliate> GetAffiliateByReferralCodeAsync(String referralCode, RequestContext requestContext = null)
        {
            var methodParameters = new Dictionary<string, object>();
            methodParameters["referralCode"] = referralCode;

            // rpc method invocation
            var result = await this.InvokeMethodAsync<Affiliate>("getAffiliateByReferralCode", methodParameters, requestContext).ConfigureAwait(false);

            return result;
        }

        /// <summary>
        /// The whole Affiliate is serialised into the request. The server's saved copy is returned;
        /// the argument object itself is not changed.
        /// </summary>
        public async Task<Affiliate> SaveAffiliateAsync(Affiliate affiliate, RequestContext requestContext = null)
        {
            var methodParameters = new Dictionary<string, object>();
            methodParameters["affiliate"] = affiliate;

            // rpc method invocation
            var result = await this.InvokeMethodAsync<Affiliate>("saveAffiliate", methodParameters, requestContext).ConfigureAwait(false);

            return result;
        }
        
        /// <summary>
        /// The relationship list is put into the dictionary before it is filled. Because the
        /// dictionary holds a reference to the list, the later Add is still sent. With
        /// includeClient false an empty list goes out; with true it contains "client".
        /// </summary>
        public async Task<List<ARExperience>> GetAllARExperiencesAsync(bool includeClient = false, RequestContext requestContext = null)
        {
            var methodParameters = new Dictionary<string, object>();
            var includeRelationships = new List<string>();
            methodParameters["includeRelationships"] = includeRelationships;

            if (includeClient)
            {

               includeRelationships.Add("client");
            }

            // rpc method invocation
            var result = await this.InvokeMethodAsync<List<ARExperience>>("getAllARExperiences", methodParameters, requestContext).ConfigureAwait(false);

            return result;
        }

        /// <summary>
        /// The result is deserialised straight into a Uri. An error reply surfaces as an
        /// APIException rather than a null URL.
        /// </summary>
        public async Task<Uri> GetARExperiencePlayableVideoURLAsync(int arExperienceID, RequestContext requestContext = null)
        {
            var methodParameters = new Dictionary<string, object>();
            methodParameters["arExperienceID"] = arExperienceID;

            // rpc method invocation
            var result = await this.InvokeMethodAsync<Uri>("getARExperiencePlayableVideoURL", methodParameters, requestContext).ConfigureAwait(false);

            return result;
        }
        
        /// <summary>
        /// A false reply and an APIException are different outcomes: false is the server's answer,
        /// while the exception means the call itself failed.
        /// </summary>
        public async Task<bool> CanAccessAudioMediaAsync(string audioMediaID, RequestContext requestContext = null)
        {
            var methodParameters = new Dictionary<string, object>();
            methodParameters["audioMediaID"] = audioMediaID;

            // rpc method invocation
            var result = await this.InvokeMethodAsync<Boolean>("canAccessAudioMedia", methodParameters, requestContext).ConfigureAwait(false);

            return result;
        }

        /// <summary>
        /// Local computation only: the path comes from UtilitiesAndExtensions on a thread-pool
        /// thread, and no request is sent. The int bit rate is cast straight to SongBitRate, and
        /// that cast does not check whether the number is a defined member.
        /// </summary>
        public async Task<string> GetCanonicalPlaybackFileRelativePathAsync(string audioMediaID, int bitRate = 128, bool forStreaming = false, RequestContext requestContext = null)
        {
            string relativePath = await Task.Run(() => {
                    return UtilitiesAndExtensions.GetCanonicalPlaybackFileRelativePath(audioMediaID, (Models.SongBitRate)bitRate, forStreaming);
            });

            return relativePath;
        }

        /// <summary>
        /// Works the same way as the relative-path method but resolves the path under
        /// playbackMediaDirectoryBasePath. No network call is made.
        /// </summary>
        public async Task<string> GetResolvedPlaybackFileFullPathAsync(string playbackMediaDirectoryBasePath, string audioMediaID, int bitRate = 128, bool forStreaming = false, RequestContext requestContext = null)
        {
            string fullPath = await Task.Run(() => {
                return UtilitiesAndExtensions.GetResolvedPlaybackFileFullPath(playbackMediaDirectoryBasePath, audioMediaID, (Models.SongBitRate)bitRate, forStreaming);
            });

            return fullPath;
        }

        /// <summary>
        /// Sends the full Song and returns the server's updated copy. The argument keeps whatever
        /// values it had.
        /// </summary>
        public async Task<Song> UpdateSongAsync(Song song, RequestContext requestContext = null)
        {
            var methodParameters = new Dictionary<string, object>();
            methodParameters["song"] = song;

            var result = await this.InvokeMethodAsync<Song>("updateSong", methodParameters, requestContext).ConfigureAwait(false);

            return result;
        }

        /// <summary>
        /// Has no return value: completing without an exception means the server replied without an
        /// error object.
        /// </summary>
        public async Task UpdateAudioMediaFileInfoAsync(string audioMediaID, RequestContext requestContext = null)
        {
            var methodParameters = new Dictionary<string, object>();
            methodParameters["audioMediaID"] = audioMediaID;

            await this.InvokeMethodAsync("updateAudioMediaFileInfo", methodParameters, requestContext).ConfigureAwait(false);
        }

        public async Task<Uri> GetDownloadableAudioURLAsync(string audioMediaID, RequestContext requestContext = null)
        {
            var methodParameters = new Dictionary<string, object>();
            methodParameters["audioMediaID"] = audioMediaID;

            var result = await this.InvokeMethodAsync<Uri>("getDownloadableAudioURL", methodParameters, requestContext).ConfigureAwait(false);

            return result;
        }

        /// <summary>
        /// Differs from GetDownloadableAudioURLAsync only by the extra "deviceUDID" key and the
        /// remote method name.
        /// </summary>
        public async Task<Uri> GetDownloadableAudioURLForDeviceAsync(string audioMediaID, string deviceUDID, RequestContext requestContext = null)
        {
            var methodParameters = new Dictionary<string, object>();
            methodParameters["audioMediaID"] = audioMediaID;
            methodParameters["deviceUDID"] = deviceUDID;

            var result = await this.InvokeMethodAsync<Uri>("getDownloadableAudioURLForDevice", methodParameters, requestContext).ConfigureAwait(false);

            return result;
        }

        public async Task<Uri> GetStreamingAudioURLAsync(string audioMediaID, RequestContext requestContext = null)
        {
            var methodParameters = new Dictionary<string, object>();
            methodParameters["audioMediaID"] = audioMediaID;

            var result = await this.InvokeMethodAsync<Uri>("getStreamingAudioURL", methodParameters, requestContext).ConfigureAwait(false);

            return result;
        }

        public async Task<AudioMedia> GetAudioMediaAsync(string audioMediaID, RequestContext requestContext = null)
        {
            var methodParameters = new Dictionary<string, object>();
            methodParameters["audioMediaID"] = audioMediaID;

            var result = await this.InvokeMethodAsync<AudioMedia>("getAudioMedia", methodParameters, requestContext).ConfigureAwait(false);

            return result;
        }

        /// <summary>
        /// Fetched from the REST path media/{mediaID}/artwork rather than through RPC, so failures
        /// surface as HTTP errors, not APIException. A size of 0 or less omits the query; for
        /// example, size 256 on media "abc" gives media/abc/artwork?size=256.
        /// </summary>
        public async Task<Stream> GetAudioMediaArtworkAsync(string mediaID, int size = 0, RequestContext requestContext = null)
        {
            string queryString = "";
            if (size > 0)
            {
                queryString = $"?size={size}";
            }

            var httpResponse = await this.restClient.GetAsync(new Uri(this.BaseURL.AbsoluteUri + "media/" + mediaID + "/artwork" + queryString), requestContext?.CancellationToken ?? CancellationToken.None);
            // Throws HttpRequestException on any non-success status, so a stream is returned only
            // for a successful response.
            httpResponse.EnsureSuccessStatusCode();

            // The caller receives the response body as a stream and is responsible for reading and
            // disposing it.
            var data = await httpResponse.Content.ReadAsStreamAsync();

            return data;
        }

        /// <summary>
        /// The image bytes travel inside the JSON-RPC body through rpcClient, unlike artwork
        /// downloads, which use the REST client.
        /// </summary>
        public async Task SetAudioMediaArtworkAsync(string audioMediaID, byte[] artworkImageData, RequestContext requestContext = null)
        {
            var methodParameters = new Dictionary<string, object>();
            methodParameters["audioMediaID"] = audioMediaID;
            methodParameters["artworkImageData"] = artworkImageData;

            await this.InvokeMethodAsync("setAudioMediaArtwork", methodParameters, requestContext).ConfigureAwait(false);
        }

        /// <summary>
        /// The whole replacement file is carried as a byte array inside one RPC request, under the
        /// key "audioMediaFileData".
        /// </summary>
        public async Task ReplaceAudioMediaFileAsync(string audioMediaID, byte[] audioMediaFileData, RequestContext requestContext = null)
        {
            var methodParameters = new Dictionary<string, object>();
            methodParameters["audioMediaID"] = audioMediaID;
            methodParameters["audioMediaFileData"] = audioMediaFileData;

            await this.InvokeMethodAsync("replaceAudioMediaFile", methodParameters, requestContext).ConfigureAwait(false);
        }

        /// <summary>
        /// Passes null parameters because the remote method takes none. The deserialised List is
        /// handed back typed as IEnumerable.
        /// </summary>
        public async Task<IEnumerable<SongLibraryInfo>> GetAllSongLibraryInfoAsync(RequestContext requestContext = null)
        {
            // rpc method invocation
            var result = await this.InvokeMethodAsync<List<SongLibraryInfo>>("getAllSongLibraryInfo", null, requestContext).ConfigureAwait(false);

            return result;
        }

        /// <summary>
        /// The whole songs array is sent in one request, and the matched array comes back as the
        /// result.
        /// </summary>
        public async Task<SongLibraryInfo[]> MatchSongLibraryInfoAsync(SongLibraryInfo[] songs, RequestContext requestContext = null)
        {
            var methodParameters = new Dictionary<string, object>();
            methodParameters["songs"] = songs;

            var result = await this.InvokeMethodAsync<SongLibraryInfo[]>("matchSongLibraryInfo", methodParameters, requestContext).ConfigureAwait(false);

            return result;
        }

        public async Task<List<BackgroundLicenseFee>> GetAllBackgroundLicenseFeesAsync(RequestContext requestContext = null)
        {
            // rpc method invocation
            var result = await this.InvokeMethodAsync<List<BackgroundLicenseFee>>("getAllBackgroundLicenseFees", null, requestContext).ConfigureAwait(false);

            return result;
        }
        
        /// <summary>
        /// The two enums and the two integers are sent under their own names. The cost is computed
        /// on the server and returned as Money.
        /// </summary>
        public async Task<Money> CalculatePPCACafeMonthlyCostAsync(PPCACafeType cafeType, PPCACafeMealPriceType mealPriceType, int seatingCapacity, int openDaysPerWeek, RequestContext requestContext = null)
        {
            var methodParameters = new Dictionary<string, object>();
            methodParameters["cafeType"] = cafeType;
            methodParameters["mealPriceType"] = mealPriceType;
            methodParameters["seatingCapacity"] = seatingCapacity;
            methodParameters["openDaysPerWeek"] = openDaysPerWeek;

            // rpc method invocation
            var result = await this.InvokeMethodAsync<Money>("calculatePPCACafeMonthlyCost", methodParameters, requestContext).ConfigureAwait(false);

            return result;
        }

        /// <summary>
        /// Unlike the other parameterless calls, which pass null, this one sends an empty
        /// dictionary. How the two differ on the wire is up to Request.Serialise.
        /// </summary>
        public async Task<List<Channel>> GetAllChannelsAsync(RequestContext requestContext = null)
        {
            var methodParameters = new Dictionary<string, object>();

            var result = await this.InvokeMethodAsync<List<Channel>>("getAllChannels", methodParameters, requestContext).ConfigureAwait(false);

            return result;
        }

        public async Task<Channel> GetChannelAsync(int channelID, RequestContext requestContext = null)
        {
            var methodParameters = new Dictionary<string, object>();
            methodParameters["channelID"] = channelID;

            var result = await this.InvokeMethodAsync<Channel>("getChannel", methodParameters, requestContext).ConfigureAwait(false);

            return result;
        }

        /// <summary>
        /// The region ID is the only filter sent; the server decides which channels count as
        /// available.
        /// </summary>
        public async Task<List<Channel>> GetAvailableChannelsForRegionAsync(int subscriptionRegionID, RequestContext requestContext = null)
        {
            var methodParameters = new Dictionary<string, object>();
            methodParameters["subscriptionRegionID"] = subscriptionRegionID;

            // rpc method invocation
            var result = await this.InvokeMethodAsync<List<Channel>>("getAvailableChannelsForRegion", methodParameters, requestContext).ConfigureAwait(false);

            return result;
        }
        
        /// <summary>
        /// The query is added only when both width and height are positive, so a single dimension
        /// is ignored. ClientLogoType.Light maps to logo-light and every other value to logo-dark.
        /// For example, client 12, Dark, 200 by 100 gives
        /// clients/12/logo-dark?width=200&amp;height=100.
        /// </summary>
        public async Task<Stream> GetClientLogoAsync(int clientID, ClientLogoType type, int width = 0, int height = 0, RequestContext requestContext = null)
        {
            string queryString = "";
            if (width > 0 && height > 0)
            {
                queryString = $"?width={width}&height={height}";
            }

            var httpResponse = await this.restClient.GetAsync(new Uri(this.BaseURL.AbsoluteUri + $"clients/{clientID}/logo-{((type == ClientLogoType.Light) ? "light" : "dark")}{queryString}"), requestContext?.CancellationToken ?? CancellationToken.None);
            // A non-success status throws before any stream is returned. As with artwork, the
            // caller owns the returned stream.
            httpResponse.EnsureSuccessStatusCode();

            var data = await httpResponse.Content.ReadAsStreamAsync();

            return data;
        }

        /// <summary>
        /// Same relationship-list pattern as above, with "brandCategory" as the only optional
        /// entry.
        /// </summary>
        public async Task<List<Models.Client>> GetAllClientsNotArchived(bool includeBrandCategory = false, RequestContext requestContext = null)
        {
            var methodParameters = new Dictionary<string, object>();
            var includeRelationships = new List<string>();
            methodParameters["includeRelationships"] = includeRelationships;

            if (includeBrandCategory)
            {

               includeRelationships.Add("brandCategory");
            }

            // rpc method invocation
            var result = await this.InvokeMethodAsync<List<Models.Client>>("getAllClientsNotArchived", methodParameters, requestContext).ConfigureAwait(false);

            return result;
        }

        /// <summary>
        /// A null singleClientTestID or processDate is still put into the dictionary, so the keys
        /// are always present in the request.
        /// </summary>
        public async Task SendClientSummaryEmailAsync(bool dryRun, int? singleClientTestID, DateTimeOffset? processDate, RequestContext requestContext = null)
        {
            var methodParameters = new Dictionary<string, object>();
            methodParameters["dryRun"] = dryRun;
            methodParameters["singleClientTestID"] = singleClientTestID;
            methodParameters["processDate"] = processDate;

            await this.InvokeMethodAsync("sendClientSummaryEmail", methodParameters, requestContext).ConfigureAwait(false);
        }

        /// <summary>
        /// clientUserIDToIgnore defaults to null and is sent even then. The answer comes back as a
        /// plain Boolean.
        /// </summary>
        public async Task<bool> IsClientUserAdminUsernameUniqueAsync(string username, int? clientUserIDToIgnore = default, RequestContext requestContext = null)
        {
            var methodParameters = new Dictionary<string, object>();
            methodParameters["username"] = username;
            methodParameters["clientUserIDToIgnore"] = clientUserIDToIgnore;

            // rpc method invocation
            var result = await this.InvokeMethodAsync<Boolean>("isClientUserAdminUsernameUnique", methodParameters, requestContext).ConfigureAwait(false);

            return result;
        }

        /// <summary>
        /// Same as the admin-username check, but sent to the app-username remote method.
        /// </summary>
        public async Task<bool> IsClientUserAppUsernameUniqueAsync(string username, int? clientUserIDToIgnore = default, RequestContext requestContext = null)
        {
            var methodParameters = new Dictionary<string, object>();
            methodParameters["username"] = username;
            methodParameters["clientUserIDToIgnore"] = clientUserIDToIgnore;

            // rpc method invocation
            var result = await this.InvokeMethodAsync<Boolean>("isClientUserAppUsernameUnique", methodParameters, requestContext).ConfigureAwait(false);

            return result;
        }

        /// <summary>
        /// Returns null instead of throwing when the server answers with the InvalidRequest error
        /// code. Any other API error is rethrown, and transport failures pass through untouched
        /// because only APIException is caught here.
        /// </summary>
        public async Task<String> GenerateClientUserAuthenticationTokenAsync(String username, String password, RequestContext requestContext = null)
        {
            var methodParameters = new Dictionary<string, object>();
            methodParameters["username"] = username;
            methodParameters["password"] = password;

            try
            {
                // rpc method invocation
                var result = await this.InvokeMethodAsync<String>("generateClientUserAuthenticationToken", methodParameters, requestContext).ConfigureAwait(false);

                return result;

            }
            catch (APIException ex)
            {
                // Only this one code becomes a null result; every other code keeps its exception.
                if (ex.Code == Models.JSONRPC.ErrorCode.InvalidRequest)
                {

                    return null;
                }
                else
                {

                    throw ex;
                }
            }
        }

        /// <summary>
        /// Username and password are sent as ordinary RPC parameters in the request body,
        /// independent of any Authorization header bound on the client.
        /// </summary>
        public async Task<ClientUser> GetClientUserWithCredentialsAsync(string username, string password, bool includeClient = false, RequestContext requestContext = null)
        {
            var methodParameters = new Dictionary<string, object>();
            methodParameters["username"] = username;
            methodParameters["password"] = password;
            var includeRelationships = new List<string>();
            methodParameters["includeRelationships"] = includeRelationships;

            if (includeClient)
            {

               includeRelationships.Add("client");
            }

            var result = await this.InvokeMethodAsync<ClientUser>("getClientUserWithCredentials", methodParameters, requestContext).ConfigureAwait(false);

            return result;
        }

        /// <summary>
        /// Looks up the user by the token passed as a parameter, not by whatever credentials are
        /// bound to the HTTP clients.
        /// </summary>
        public async Task<ClientUser> GetClientUserWithAuthTokenAsync(string authToken, bool includeClient = false, RequestContext requestContext = null)
        {
            var methodParameters = new Dictionary<string, object>();
            methodParameters["authToken"] = authToken;
            var includeRelationships = new List<string>();
            methodParameters["includeRelationships"] = includeRelationships;

            if (includeClient)
            {

               includeRelationships.Add("client");
            }

            var result = await this.InvokeMethodAsync<ClientUser>("getClientUserWithAuthToken", methodParameters, requestContext).ConfigureAwait(false);

            return result;
        }

        /// <summary>
        /// Passes null parameters because the remote method takes none.
        /// </summary>
        public async Task<ConnectCompetition> GetCurrentConnectCompetitionAsync(RequestContext requestContext = null)
        {
            // rpc method invocation
            var result = await this.InvokeMethodAsync<ConnectCompetition>("getCurrentConnectCompetition", null, requestContext).ConfigureAwait(false);

            return result;
        }

        public async Task<TordaVelContact> SaveFreshworksContact(TordaVelContact contact, RequestContext requestContext = null)
        {
            #region Validation

            // Rejects a null contact before any request is built.
            if (contact == null)
            {

                throw new ArgumentNullException(nameof(contact));
            }

            #endregion

            // The key comes from nameof(contact), so renaming the parameter would also rename the
            // key the server receives.
            var methodParameters = new Dictionary<string, object>()
            {

                { nameof(contact), contact }
            };

            // rpc method invocation
            var result = await this.InvokeMethodAsync<TordaVelContact>("saveFreshworksContact", methodParameters, requestContext).ConfigureAwait(false);

            return result;
        }

        public async Task<TordaVelContact> UpdateFreshworksContact(TordaVelContact contact, RequestContext requestContext = null)
        {
            #region Validation

            // Same validation and nameof-based key as the save method, sent to the update remote
            // method instead.
            if (contact == null)
            {

                throw new ArgumentNullException(nameof(contact));
            }

            #endregion

            var methodParameters = new Dictionary<string, object>()
            {

                { nameof(contact), contact }
            };

            // rpc method invocation
            var result = await this.InvokeMethodAsync<TordaVelContact>("updateFreshworksContact", methodParameters, requestContext).ConfigureAwait(false);

            return result;
        }

        public async Task<TordaVelContact> GetFreshworksContact(string email, RequestContext requestContext = null)
        {
            // Unlike save and update, email is not checked, so a null email is sent as a parameter
            // value.
            var methodParameters = new Dictionary<string, object>()
            {

                { nameof(email), email }
            };

            // rpc method invocation
            var result = await this.InvokeMethodAsync<TordaVelContact>("getFreshworksContact", methodParameters, requestContext).ConfigureAwait(false);

            return result;
        }

        public async Task AddFreshworksContactNote(string contactId, string note, RequestContext requestContext = null)
        {
            #region Validation

            // IsNullOrWhiteSpace means empty and whitespace-only strings are refused too, still
            // with ArgumentNullException; a note of "  " is rejected.
            if (String.IsNullOrWhiteSpace(contactId))
            {

                throw new ArgumentNullException(nameof(contactId));
            }

            if (String.IsNullOrWhiteSpace(note))
            {

                throw new ArgumentNullException(nameof(note));
            }

            #endregion

            var methodParameters = new Dictionary<string, object>()
            {

                { nameof(contactId), contactId },
                { nameof(note), note }
            };

            // The reply is deserialised as TordaVelContact and then discarded, so a malformed
            // reply still produces an APIException.
            await this.InvokeMethodAsync<TordaVelContact>("addFreshworksContactNote", methodParameters, requestContext).ConfigureAwait(false);
        }
        
        /// <summary>
        /// Passes null parameters; the server's timestamp object is returned as deserialised.
        /// </summary>
        public async Task<ServerTimestamp> GetServerTimestampAsync(RequestContext requestContext = null)
        {
            var result = await this.InvokeMethodAsync<ServerTimestamp>("getServerTimestamp", null, requestContext).ConfigureAwait(false);

            return result;
        }

        public async Task SendTordaVelEmailAsync(string subject, string bodyHTML, EmailAddress toAddress = null, EmailAddress fromAddress = null, IEnumerable<EmailAddress> ccAddresses = null, IEnumerable<EmailAddress> bccAddresses = null, bool sendBCCToAdmin = false, RequestContext requestContext = null)
        {
            // Each EmailAddress is split into parallel address and name values. For two cc
            // entries, ccAddresses[0] and ccNames[0] come from the first entry, so array index
            // links each name to its address. A null recipient or null list sends null for both
            // values.
            var methodParameters = new Dictionary<string, object>();
            methodParameters["subject"] = subject;
            methodParameters["bodyHTML"] = bodyHTML;
            methodParameters["toAddress"] = toAddress?.Address;
            methodParameters["toName"] = toAddress?.Name;
            methodParameters["fromAddress"] = fromAddress?.Address;
            methodParameters["fromName"] = fromAddress?.Name;
            methodParameters["ccAddresses"] = ccAddresses?.Select(item => item.Address).ToArray();
            methodParameters["ccNames"] = ccAddresses?.Select(item => item.Name).ToArray();
            methodParameters["bccAddresses"] = bccAddresses?.Select(item => item.Address).ToArray();
            methodParameters["bccNames"] = bccAddresses?.Select(item => item.Name).ToArray();
            methodParameters["sendBCCToAdmin"] = sendBCCToAdmin;


            // The reply is read as a Uri and discarded; only success or an exception matters to
            // the caller.
            await this.InvokeMethodAsync<Uri>("sendTordaVelEmail", methodParameters, requestContext).ConfigureAwait(false);
        }

        public async Task<Uri> CreateShareableFacebookPostAsync(int storeID, String songMediaID, RequestContext requestContext = null)
        {
            var methodParameters = new Dictionary<string, object>();
            methodParameters["storeID"] = storeID;
            methodParameters["songMediaID"] = songMediaID;

            var result = await this.InvokeMethodAsync<String>("createShareableFacebookPost", methodParameters, requestContext).ConfigureAwait(false);

            // The server returns a string. new Uri throws if it is null or not an absolute URI, so
            // a missing result surfaces as an exception here rather than as a null return.
            return new Uri(result);
        }

        /// <summary>
        /// Asks whether a log upload has been requested for the device. The returned
        /// DeviceLogRequest supplies the DeviceUDID and ID that UploadLogsAsync uses in its path.
        /// </summary>
        public async Task<DeviceLogRequest> CheckForLogRequestAsync(String deviceUDID, RequestContext requestContext = null)
        {
            var methodParameters = new Dictionary<string, object>();
            methodParameters["deviceUDID"] = deviceUDID;

            var result = await this.InvokeMethodAsync<DeviceLogRequest>("checkForLogRequest", methodParameters, requestContext).ConfigureAwait(false);

            return result;
        }

        /// <summary>
        /// Asks whether a reboot has been requested for the device; the returned request's ID is
        /// what AcknowledgeRebootRequestAsync takes.
        /// </summary>
        public async Task<DeviceRebootRequest> CheckForRebootRequestAsync(String deviceUDID, RequestContext requestContext = null)
        {
            var methodParameters = new Dictionary<string, object>();
            methodParameters["deviceUDID"] = deviceUDID;

            // rpc method invocation
            var result = await this.InvokeMethodAsync<DeviceRebootRequest>("checkForRebootRequest", methodParameters, requestContext).ConfigureAwait(false);

            return result;
        }

        /// <summary>
        /// Sends only the request ID and returns the server's Boolean reply.
        /// </summary>
        public async Task<Boolean> AcknowledgeRebootRequestAsync(Int32 requestID, RequestContext requestContext = null)
        {
            var methodParameters = new Dictionary<string, object>();
            methodParameters["requestID"] = requestID;

            // rpc method invocation
            var result = await this.InvokeMethodAsync<Boolean>("acknowledgeRebootRequest", methodParameters, requestContext).ConfigureAwait(false);

            return result;
        }

        public async Task<bool> UploadLogsAsync(DeviceLogRequest logRequest, Stream logDataStream, String logDataName, RequestContext requestContext = null)
        {
            // logRequest is dereferenced before anything else, so a null request fails here. Its
            // DeviceUDID and ID both go into the REST path devices/{DeviceUDID}/logs/{ID}.
            var url = new Uri(BaseURL.AbsoluteUri + $"devices/{logRequest.DeviceUDID}/logs/{logRequest.ID}");

            // A blank name is replaced by one built from the request ID; for example, ID 42 gives
            // request-42.bin.
            if (String.IsNullOrWhiteSpace(logDataName))
            {

                logDataName = $"request-{logRequest.ID}.bin";
            }
            
            var request = new HttpRequestMessage(HttpMethod.Post, url);
            // The name travels in a custom header because the body is the raw log stream with no
            // surrounding envelope.
            request.Headers.Add("X-LogDataName", logDataName);
            request.Content = new StreamContent(logDataStream);

            // ResponseHeadersRead lets the call finish as soon as headers arrive, since only the
            // status is needed. The using declaration disposes the response on return.
            using var response = await restClient.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, requestContext?.CancellationToken ?? CancellationToken.None);

            // Returns false on a non-success status instead of throwing; failures while sending
            // still throw.
            return response.IsSuccessStatusCode;
        }
        
        /// <summary>
        /// The four player update-info methods differ only in the remote method name and result
        /// type. Each sends the device ID and the app revision it currently runs.
        /// </summary>
        public async Task<HeadlessPlayerUpdateInfo> GetHeadlessPlayerUpdateInfoAsync(String deviceUDID, Int32 currentAppRevision, RequestContext requestContext = null)
        {
            var methodParameters = new Dictionary<string, object>();
            methodParameters["deviceUDID"] = deviceUDID;
            methodParameters["currentAppRevision"] = currentAppRevision;

            var result = await this.InvokeMethodAsync<HeadlessPlayerUpdateInfo>("getHeadlessPlayerUpdateInfo", methodParameters, requestContext).ConfigureAwait(false);

            return result;
        }

        public async Task<iOSPlayerUpdateInfo> GetiOSPlayerUpdateInfoAsync(String deviceUDID, Int32 currentAppRevision, RequestContext requestContext = null)
        {
            var methodParameters = new Dictionary<string, object>();
            methodParameters["deviceUDID"] = deviceUDID;
            methodParameters["currentAppRevision"] = currentAppRevision;

            var result = await this.InvokeMethodAsync<iOSPlayerUpdateInfo>("getiOSPlayerUpdateInfo", methodParameters, requestContext).ConfigureAwait(false);

            return result;
        }

        public async Task<AndroidPlayerUpdateInfo> GetAndroidPlayerUpdateInfoAsync(String deviceUDID, Int32 currentAppRevision, RequestContext requestContext = null)
        {
            var methodParameters = new Dictionary<string, object>();
            methodParameters["deviceUDID"] = deviceUDID;
            methodParameters["currentAppRevision"] = currentAppRevision;

            var result = await this.InvokeMethodAsync<AndroidPlayerUpdateInfo>("getAndroidPlayerUpdateInfo", methodParameters, requestContext).ConfigureAwait(false);

            return result;
        }

        public async Task<WindowsPlayerUpdateInfo> GetWindowsPlayerUpdateInfoAsync(String deviceUDID, Int32 currentAppRevision, RequestContext requestContext = null)
        {
            var methodParameters = new Dictionary<string, object>();
            methodParameters["deviceUDID"] = deviceUDID;
            methodParameters["currentAppRevision"] = currentAppRevision;

            var result = await this.InvokeMethodAsync<WindowsPlayerUpdateInfo>("getWindowsPlayerUpdateInfo", methodParameters, requestContext).ConfigureAwait(false);

            return result;
        }

        /// <summary>
        /// The ping object is sent whole; the method has no return value.
        /// </summary>
        public async Task UpdateDevicePingAsync(DevicePing ping, RequestContext requestContext = null)
        {
            var methodParameters = new Dictionary<string, object>();
            methodParameters["ping"] = ping;

            await this.InvokeMethodAsync("updateDevicePing", methodParameters, requestContext).ConfigureAwait(false);
        }

        /// <summary>
        /// All four values are sent as given, with no validation; playerDevice is serialised as an
        /// object.
        /// </summary>
        public async Task LogPlayerIssueReport(String client, String description, PlayerDevice playerDevice, String toEmailAddress, RequestContext requestContext = null)
        {
            var methodParameters = new Dictionary<string, object>();
            methodParameters["client"] = client;
            methodParameters["description"] = description;
            methodParameters["playerDevice"] = playerDevice;
            methodParameters["toEmailAddress"] = toEmailAddress;

            await this.InvokeMethodAsync("logPlayerIssueReport", methodParameters, requestContext).ConfigureAwait(false);
        }

        public async Task SyncAllGeofencesWithServiceAsync(RequestContext requestContext = null)
        {
            // No parameters and no result; completes once the server replies without an error
            // object.
            await this.InvokeMethodAsync("syncAllGeofencesWithService", null, requestContext).ConfigureAwait(false);
        }

        /// <summary>
        /// Only the email is sent; the two following reset methods take a guid instead.
        /// </summary>
        public async Task AddJukeboxPasswordResetAsync(String email, RequestContext requestContext = null)
        {
            var methodParameters = new Dictionary<string, object>()
            {
                { "email", email }
            };

            await this.InvokeMethodAsync("addJukeboxPasswordReset", methodParameters, requestContext).ConfigureAwait(false);
        }

        public async Task<PasswordReset> CheckJukeboxPasswordResetAsync(String guid, RequestContext requestContext = null)
        {
            var methodParameters = new Dictionary<string, object>()
            {
                { "guid", guid }
            };

            var result = await this.InvokeMethodAsync<PasswordReset>("checkJukeboxPasswordReset", methodParameters, requestContext).ConfigureAwait(false);

            return result;
        }

        /// <summary>
        /// Sends the guid and the new password together in one call.
        /// </summary>
        public async Task UseJukeboxPasswordResetAsync(String guid, String newPassword, RequestContext requestContext = null)
        {
            var methodParameters = new Dictionary<string, object>()
            {
                { "guid", guid },
                { "newPassword", newPassword }
            };

            await this.InvokeMethodAsync("useJukeboxPasswordReset", methodParameters, requestContext).ConfigureAwait(false);
        }


        /// <summary>
        /// Two overloads share this name: this one sends email and password to
        /// getJukeboxUserWithCredentials, and the other sends a social profile to
        /// getJukeboxUserWithSocialProfile.
        /// </summary>
        public async Task<JukeboxUser> GetJukeboxUserAsync(String email, String password, RequestContext requestContext = null)
        {
            var methodParameters = new Dictionary<string, object>()
            {
                { "email", email },
                { "password", password }
            };

            var result = await this.InvokeMethodAsync<JukeboxUser>("getJukeboxUserWithCredentials", methodParameters, requestContext).ConfigureAwait(false);

            return result;
        }

        public async Task<JukeboxUser> GetJukeboxUserAsync(JukeboxSocialProfile profile, RequestContext requestContext = null)
        {
            var methodParameters = new Dictionary<string, object>()
            {
                { nameof(profile), profile }
            };

            var result = await this.InvokeMethodAsync<JukeboxUser>("getJukeboxUserWithSocialProfile", methodParameters, requestContext).ConfigureAwait(false);

            return result;
        }

        /// <summary>
        /// The authorisation code is passed through unchanged; the profile is built on the server.
        /// </summary>
        public async Task<JukeboxSocialProfile> GetSpotifyProfileAsync(String spotifyAuthorisationCode, RequestContext requestContext = null)
        {
            var methodParameters = new Dictionary<string, object>()
            {
                { "spotifyAuthorisationCode", spotifyAuthorisationCode }
            };

            var result = await this.InvokeMethodAsync<JukeboxSocialProfile>("getSpotifyProfile", methodParameters, requestContext).ConfigureAwait(false);

            return result;
        }

        public async Task<JukeboxUser> SaveJukeboxUserAsync(JukeboxUser user, RequestContext requestContext = null)
        {
            var methodParameters = new Dictionary<string, object>()
            {
                { "user", user }
            };

            var result = await this.InvokeMethodAsync<JukeboxUser>("saveJukeboxUser", methodParameters, requestContext).ConfigureAwait(false);

            // Copies the server-assigned ID back onto the caller's object, so the argument matches
            // the saved record. This dereferences result, so a null reply throws here.
            user.ID = result.ID;

            return result;
        }

        /// <summary>
        /// For robots only - this returns all licenses for a client in a single request.
        /// </summary>
        public async Task<List<License>> GetAllLicensesForClientAsync(int clientID, RequestContext requestContext = null)
        {
            // Sends only the client ID; every license for that client comes back in one list.
            var methodParameters = new Dictionary<string, object>();
            methodParameters["clientID"] = clientID;

            var result = await this.InvokeMethodAsync<List<License>>("getAllLicensesForClient", methodParameters, requestContext).ConfigureAwait(false);

            return result;
        }

        /// <summary>
        /// Both flags default to false and are always sent, so the server always receives explicit
        /// values.
        /// </summary>
        public async Task<License> GetLicenseForDeviceAsync(String deviceUDID, bool claimIfNoneFound = false, bool updateLastLoginTimestamp = false, RequestContext requestContext = null)
        {
            var methodParameters = new Dictionary<string, object>();
            methodParameters["deviceUDID"] = deviceUDID;
            methodParameters["claimIfNoneFound"] = claimIfNoneFound;
            methodParameters["updateLastLoginTimestamp"] = updateLastLoginTimestamp;

            var result = await this.InvokeMethodAsync<License>("getLicenseForDevice", methodParameters, requestContext).ConfigureAwait(false);

            return result;
        }

        public async Task<License> SaveLicenseAsync(License license, RequestContext requestContext = null)
        {
            var methodParameters = new Dictionary<string, object>();
            methodParameters["license"] = license;

            var result = await this.InvokeMethodAsync<License>("saveLicense", methodParameters, requestContext).ConfigureAwait(false);

            return result;
        }

        /// <summary>
        /// Latitude, longitude and accuracy are sent as separate doubles, with no range checks on
        /// this side.
        /// </summary>
        public async Task UpdateLocationForDeviceAsync(String deviceUDID, Double latitude, Double longitude, Double locationAccuracy, RequestContext requestContext = null)
        {
            var methodParameters = new Dictionary<string, object>();
            methodParameters["deviceUDID"] = deviceUDID;
            methodParameters["latitude"] = latitude;
            methodParameters["longitude"] = longitude;
            methodParameters["locationAccuracy"] = locationAccuracy;

            await this.InvokeMethodAsync("updateLocationForDevice", methodParameters, requestContext).ConfigureAwait(false);
        }

        public async Task LinkLicenseToStoreAsync(int licenseID, int storeID, RequestContext requestContext = null)
        {
            var methodParameters = new Dictionary<string, object>();
            methodParameters["licenseID"] = licenseID;
            methodParameters["storeID"] = storeID;

            // Has no return value: completion means the server accepted the link without an error
            // object.
            await this.InvokeMethodAsync("linkLicenseToStore", methodParameters, requestContext).ConfigureAwait(false);
        }

        public async Task<LoginAttempt> SaveLoginAttemptAsync(LoginAttempt loginAttempt, RequestContext requestContext = null)
        {
            var methodParameters = new Dictionary<string, object>();
            methodParameters["loginAttempt"] = loginAttempt;

            var result = await this.InvokeMethodAsync<LoginAttempt>("saveLoginAttempt", methodParameters, requestContext).ConfigureAwait(false);

            return result;
        }

        /// <summary>
        /// Marked obsolete with the error flag set to true, so any call to it fails at compile
        /// time. The body only forwards to GetAudioMediaArtworkAsync.
        /// </summary>
        [Obsolete("Please use GetAudioMediaArtworkAsync() instead.", true)]
        public Task<Stream> GetMediaArtworkAsync(string mediaID, int size = 0, RequestContext requestContext = null)
        {

            return this.GetAudioMediaArtworkAsync(mediaID, size, requestContext);
        }

        public async Task<IEnumerable<String>> GetConnectivityCheckURLsAsync(RequestContext requestContext = null)
        {
            // The remote name uses "Urls" while the C# name uses "URLs"; the string must match the
            // server exactly.
            var result = await this.InvokeMethodAsync<IEnumerable<String>>("getConnectivityCheckUrls", null, requestContext).ConfigureAwait(false);

            return result;
        }

        public async Task<List<Offer>> GetNearbyOffersAsync(GeoCoordinate aroundLocation, float withinRadius, bool includeClient = false, bool includeARExperience = false, RequestContext requestContext = null)
        {
            // Latitude and longitude are sent as separate values. The two relationship flags are
            // independent, so setting both gives "client" then "arExperience".
            var methodParameters = new Dictionary<string, object>();
            methodParameters["aroundLatitude"] = aroundLocation.Latitude;
            methodParameters["aroundLongitude"] = aroundLocation.Longitude;
            methodParameters["withinRadius"] = withinRadius;
            var includeRelationships = new List<string>();
            methodParameters["includeRelationships"] = includeRelationships;

            if (includeClient)
            {

               includeRelationships.Add("client");
            }

            if (includeARExperience)
            {

               includeRelationships.Add("arExperience");
            }

            var result = await this.InvokeMethodAsync<List<Offer>>("getNearbyOffers", methodParameters, requestContext).ConfigureAwait(false);

            return result;
        }

        public async Task<Stream> GetOfferRedemptionBarcodeAsync(int offerID, int width, int height, RequestContext requestContext = null)
        {
            #region Validation

            // Both sides use the inclusive range 1 to 1000: 1 and 1000 pass, while 0 and 1001
            // throw before any request is made.
            if (width < 1 || width > 1000)
            {

                throw new ArgumentOutOfRangeException(nameof(width), "values must be between 1 and 1000.");
            }

            if (height < 1 || height > 1000)
            {

                throw new ArgumentOutOfRangeException(nameof(height), "value must be between 1 and 1000.");
            }

            #endregion

            var methodParameters = new Dictionary<string, object>()
            {
                { nameof(offerID), offerID },
                { nameof(width), width },
                { nameof(height), height },
            };

            // The result is deserialised as bytes. A null result becomes a null stream; otherwise
            // a MemoryStream is built over the returned array.
            var result = await this.InvokeMethodAsync<byte[]>("getOfferRedemptionBarcode", methodParameters, requestContext).ConfigureAwait(false);

            if (result == null)
            {

                return null;
            }
            else
            {

                return new MemoryStream(result);
            }
        }

        public async Task AddPlaybackEventForDeviceAsync(String deviceUDID, PlaybackEvent playbackEvent, RequestContext requestContext = null)
        {
            var methodParameters = new Dictionary<string, object>();
            methodParameters["deviceUDID"] = deviceUDID;
            // The playback event object is serialised whole alongside the device ID.
            methodParameters["playbackEvent"] = playbackEvent;

            await this.InvokeMethodAsync("addPlaybackEventForDevice", methodParameters, requestContext).ConfigureAwait(false);
        }

        public async Task TrackEventsForDeviceAsync(String deviceUDID, TrackedEvent[] trackedEvents, RequestContext requestContext = null)
        {
            var methodParameters = new Dictionary<string, object>();
            methodParameters["deviceUDID"] = deviceUDID;
            // The whole array of tracked events is sent in one request.
            methodParameters["trackedEvents"] = trackedEvents;

            await this.InvokeMethodAsync("trackEventsForDevice", methodParameters, requestContext).ConfigureAwait(false);
        }
        
        public async Task<PlayerConfiguration> GetPlayerConfigurationForDeviceAsync(String deviceUDID, RequestContext requestContext = null)
        {
            var methodParameters = new Dictionary<string, object>();
            methodParameters["deviceUDID"] = deviceUDID;

            // Returns the configuration for the device ID as deserialised.
            var result = await this.InvokeMethodAsync<PlayerConfiguration>("getPlayerConfigurationForDevice", methodParameters, requestContext).ConfigureAwait(false);

            return result;
        }

        /// <summary>
        /// Same relationship-list pattern, with "channel" as the only optional entry.
        /// </summary>
        public async Task<Playlist> GetPlaylistAsync(int playlistID, bool includeChannel = false, RequestContext requestContext = null)
        {
            var methodParameters = new Dictionary<string, object>();
            methodParameters["playlistID"] = playlistID;
            var includeRelationships = new List<string>();
            methodParameters["includeRelationships"] = includeRelationships;

            if (includeChannel)
            {

               includeRelationships.Add("channel");
            }

            var result = await this.InvokeMethodAsync<Playlist>("getPlaylist", methodParameters, requestContext).ConfigureAwait(false);

            return result;
        }

        /// <summary>
        /// Looks up by channel ID instead of playlist ID, with the same optional "channel"
        /// relationship.
        /// </summary>
        public async Task<Playlist> GetPlaylistForChannelAsync(int channelID, bool includeChannel = false, RequestContext requestContext = null)
        {
            var methodParameters = new Dictionary<string, object>();
            methodParameters["channelID"] = channelID;
            var includeRelationships = new List<string>();
            methodParameters["includeRelationships"] = includeRelationships;

            if (includeChannel)
            {

               includeRelationships.Add("channel");
            }

            var result = await this.InvokeMethodAsync<Playlist>("getPlaylistForChannel", methodParameters, requestContext).ConfigureAwait(false);

            return result;
        }

        /// <summary>
        /// Calls getPlaylistsForPlayer. availableStorageInBytes defaults to Int64.MaxValue and is
        /// always sent.
        /// </summary>
        public async Task<List<Playlist>> GetPlaylistsForPlayerAsync(String deviceUDID, bool includeAdvertisements = true, Int64 availableStorageInBytes = Int64.MaxValue, RequestContext requestContext = null)
        {
            var methodParameters = new Dictionary<string, object>();
            methodParameters["deviceUDID"] = deviceUDID;
            methodParameters["includeAdvertisements"] = includeAdvertisements;
            methodParameters["availableStorageInBytes"] = availableStorageInBytes;

            var result = await this.InvokeMethodAsync<List<Playlist>>("getPlaylistsForPlayer", methodParameters, requestContext).ConfigureAwait(false);

            return result;
        }

        /// <summary>
        /// Calls the separate getPlaylistsForPlayer2 remote method and adds favouritedSongIDs and
        /// blockedSongIDs. Null arrays are still sent under their keys.
        /// </summary>
        public async Task<List<Playlist>> GetPlaylistsForPlayerAsync(String deviceUDID, bool includeAdvertisements = true, Int64 availableStorageInBytes = Int64.MaxValue, string[] favouritedSongIDs = null, string[] blockedSongIDs = null, RequestContext requestContext = null)
        {
            var methodParameters = new Dictionary<string, object>();
            methodParameters["deviceUDID"] = deviceUDID;
            methodParameters["includeAdvertisements"] = includeAdvertisements;
            methodParameters["availableStorageInBytes"] = availableStorageInBytes;
            methodParameters["favouritedSongIDs"] = favouritedSongIDs;
            methodParameters["blockedSongIDs"] = blockedSongIDs;

            var result = await this.InvokeMethodAsync<List<Playlist>>("getPlaylistsForPlayer2", methodParameters, requestContext).ConfigureAwait(false);

            return result;
        }

        /// <summary>
        /// Sends the client ID and the advertisements flag, which defaults to true.
        /// </summary>
        public async Task<List<Playlist>> GetPlayablePlaylistsForClientAsync(int clientID, bool includeAdvertisements = true, RequestContext requestContext = null)
        {
            var methodParameters = new Dictionary<string, object>();
            methodParameters["clientID"] = clientID;
            methodParameters["includeAdvertisements"] = includeAdvertisements;

            var result = await this.InvokeMethodAsync<List<Playlist>>("getPlayablePlaylistsForClient", methodParameters, requestContext).ConfigureAwait(false);

            return result;
        }

        public async Task<List<Playlist>> GetPlaylistsForChainClientAsync(int clientID, RequestContext requestContext = null)
        {
            var methodParameters = new Dictionary<string, object>();
            methodParameters["clientID"] = clientID;

            // rpc method invocation
            var result = await this.InvokeMethodAsync<List<Playlist>>("getPlaylistsForChainClient", methodParameters, requestContext).ConfigureAwait(false);

            return result;
        }

        public async Task<List<Song>> GetSongsForPlaylistAsync(int playlistID, RequestContext requestContext = null)
        {
            var methodParameters = new Dictionary<string, object>();
            methodParameters["playlistID"] = playlistID;

            var result = await this.InvokeMethodAsync<List<Song>>("getSongsForPlaylist", methodParameters, requestContext).ConfigureAwait(false);

            return result;
        }

        /// <summary>
        /// songs may be null and is then sent as a null value alongside the playlist.
        /// </summary>
        public async Task<Playlist> SavePlaylistAsync(Playlist playlist, Song[] songs = null, RequestContext requestContext = null)
        {
            var methodParameters = new Dictionary<string, object>();
            methodParameters["playlist"] = playlist;
            methodParameters["songs"] = songs;

            // rpc method invocation
            var result = await this.InvokeMethodAsync<Playlist>("savePlaylist", methodParameters, requestContext).ConfigureAwait(false);

            return result;
        }

        /// <summary>
        /// Like SavePlaylistAsync, but also sends sampleSongIDs, and none of the three is checked
        /// for null.
        /// </summary>
        public async Task<Playlist> PublishPlaylistAsync(Playlist playlist, Song[] songs, String[] sampleSongIDs, RequestContext requestContext = null)
        {
            var methodParameters = new Dictionary<string, object>();
            methodParameters["playlist"] = playlist;
            methodParameters["songs"] = songs;
            methodParameters["sampleSongIDs"] = sampleSongIDs;

            // rpc method invocation
            var result = await this.InvokeMethodAsync<Playlist>("publishPlaylist", methodParameters, requestContext).ConfigureAwait(false);

            return result;
        }

        /// <summary>
        /// The sign-up object is sent whole, and the server's SignUpResult is returned.
        /// </summary>
        public async Task<SignUpResult> ProcessSignUpAsync(SignUp signUp, RequestContext requestContext = null)
        {
            var methodParameters = new Dictionary<string, object>();
            methodParameters["signUp"] = signUp;

            var result = await this.InvokeMethodAsync<SignUpResult>("processSignUp", methodParameters, requestContext).ConfigureAwait(false);

            return result;
        }

        public async Task<List<Store>> GetNearbyConnectedStoresAsync(GeoCoordinate aroundLocation, float withinRadius, bool includeClient = false, bool includeClientBrandCategory = false, RequestContext requestContext = null)
        {
            var methodParameters = new Dictionary<string, object>();
            methodParameters["aroundLatitude"] = aroundLocation.Latitude;
            methodParameters["aroundLongitude"] = aroundLocation.Longitude;
            methodParameters["withinRadius"] = withinRadius;
            var includeRelationships = new List<string>();
            methodParameters["includeRelationships"] = includeRelationships;

            // includeClientBrandCategory also adds "client", so the nested path always follows its
            // parent. includeClient false with brand category true gives "client" and
            // "client.brandCategory"; both flags false give an empty list.
            if (includeClient || includeClientBrandCategory)
            {

               includeRelationships.Add("client");
            }

            if (includeClientBrandCategory)
            {

               includeRelationships.Add("client.brandCategory");
            }

            var result = await this.InvokeMethodAsync<List<Store>>("getNearbyConnectedStores", methodParameters, requestContext).ConfigureAwait(false);

            return result;
        }

        /// <summary>
        /// Used by version 1.0.x of the Connect app, which will soon have no users.
        /// </summary>
        [Obsolete("Used by version 1.0.x of the Connect app, which will soon have no users.")]
        public async Task<List<Store>> GetNearbyStoresWithJukeboxesAsync(GeoCoordinate aroundLocation, float withinRadius, bool includeClient = false, bool includeClientBrandCategory = false, RequestContext requestContext = null)
        {
            // Builds exactly the same parameters as GetNearbyConnectedStoresAsync but targets
            // getNearbyStoresWithJukeboxes. This Obsolete attribute only warns, so callers still
            // compile.
            var methodParameters = new Dictionary<string, object>();
            methodParameters["aroundLatitude"] = aroundLocation.Latitude;
            methodParameters["aroundLongitude"] = aroundLocation.Longitude;
            methodParameters["withinRadius"] = withinRadius;
            var includeRelationships = new List<string>();
            methodParameters["includeRelationships"] = includeRelationships;

            if (includeClient || includeClientBrandCategory)
            {

               includeRelationships.Add("client");
            }

            if (includeClientBrandCategory)
            {

               includeRelationships.Add("client.brandCategory");
            }

            var result = await this.InvokeMethodAsync<List<Store>>("getNearbyStoresWithJukeboxes", methodParameters, requestContext).ConfigureAwait(false);

            return result;
        }

        /// <summary>
        /// Returns the store linked to the device as deserialised.
        /// </summary>
        public async Task<Store> GetStoreForDeviceAsync(string deviceUDID, RequestContext requestContext = null)
        {
            var methodParameters = new Dictionary<string, object>();
            methodParameters["deviceUDID"] = deviceUDID;

            var result = await this.InvokeMethodAsync<Store>("getStoreForDevice", methodParameters, requestContext).ConfigureAwait(false);

            return result;
        }

        /// <summary>
        /// Sends the full Store and returns the server's saved copy.
        /// </summary>
        public async Task<Store> SaveStoreAsync(Store store, RequestContext requestContext = null)
        {
            var methodParameters = new Dictionary<string, object>();
            methodParameters["store"] = store;

            var result = await this.InvokeMethodAsync<Store>("saveStore", methodParameters, requestContext).ConfigureAwait(false);

            return result;
        }

        public async Task<Subscription> GetSubscriptionForClientAsync(int clientID, bool includeClient = false, bool includeSubscriptionPlan = false, RequestContext requestContext = null)
        {
            var methodParameters = new Dictionary<string, object>();
            methodParameters["clientID"] = clientID;
            // Here the list is filled before it is stored, which gives the same request as storing
            // it first and filling it afterwards.
            var includeRelationships = new List<String>();
            if (includeClient)
            {

                includeRelationships.Add("client");
            }

            if (includeSubscriptionPlan)
            {

                includeRelationships.Add("subscriptionPlan");
            }

            methodParameters["includeRelationships"] = includeRelationships;

            var result = await this.InvokeMethodAsync<Subscription>("getSubscriptionForClient", methodParameters, requestContext).ConfigureAwait(false);

            return result;
        }

        public async Task<bool> IsSubscriptionCurrentAsync(int subscriptionID, RequestContext requestContext = null)
        {
            var methodParameters = new Dictionary<string, object>();
            // Sends only the subscription ID and returns the server's Boolean answer.
            methodParameters["subscriptionID"] = subscriptionID;

            var result = await this.InvokeMethodAsync<Boolean>("isSubscriptionCurrent", methodParameters, requestContext).ConfigureAwait(false);

            return result;
        }

        /// <summary>
        /// The parameter object and the currency code are sent separately; currencyCode is not
        /// checked here.
        /// </summary>
        public async Task<SubscriptionCosts> CalculateSubscriptionCostsAsync(SubscriptionCostsCalculationParameters calculationParameters, String currencyCode, RequestContext requestContext = null)
        {
            var methodParameters = new Dictionary<string, object>();
            methodParameters["calculationParameters"] = calculationParameters;
            methodParameters["currencyCode"] = currencyCode;

            // rpc method invocation
            var result = await this.InvokeMethodAsync<SubscriptionCosts>("calculateSubscriptionCosts", methodParameters, requestContext).ConfigureAwait(false);

            return result;
        }

        /// <summary>
        /// Passes null parameters because the remote method takes none.
        /// </summary>
        public async Task<List<SubscriptionPlan>> GetAllSubscriptionPlansAsync(RequestContext requestContext = null)
        {
            var result = await this.InvokeMethodAsync<List<SubscriptionPlan>>("getAllSubscriptionPlans", null, requestContext).ConfigureAwait(false);

            return result;
        }

        /// <summary>
        /// Passes null parameters and returns every region as a list.
        /// </summary>
        public async Task<List<SubscriptionRegion>> GetAllSubscriptionRegionsAsync(RequestContext requestContext = null)
        {
            var result = await this.InvokeMethodAsync<List<SubscriptionRegion>>("getAllSubscriptionRegions", null, requestContext).ConfigureAwait(false);

            return result;
        }

        public async Task ProcessRenewals2Async(bool dryRun, int? singleClientTestID, DateTimeOffset? processDate, RequestContext requestContext = null)
        {
            // dryRun, singleClientTestID and processDate are sent as given, nulls included,
            // following the same pattern as SendClientSummaryEmailAsync.
            var methodParameters = new Dictionary<string, object>();
            methodParameters["dryRun"] = dryRun;
            methodParameters["singleClientTestID"] = singleClientTestID;
            methodParameters["processDate"] = processDate;

            await this.InvokeMethodAsync("processRenewals2", methodParameters, requestContext).ConfigureAwait(false);
        }
        
        public async Task<SystemSetting> GetSystemSetting(String key, RequestContext requestContext = null)
        {
            // The key comes from nameof, so the parameter name must stay "key" for the server to
            // recognise it.
            var methodParameters = new Dictionary<String, Object>()
            {

                { nameof(key), key }
            };

            var result = await this.InvokeMethodAsync<SystemSetting>("getSystemSetting", methodParameters, requestContext).ConfigureAwait(false);

            return result;
        }

        public async Task<SystemSetting> SetSystemSetting(String key, String value, RequestContext requestContext = null)
        {
            // nameof gives the keys "key" and "value"; the server's stored setting is returned.
            var methodParameters = new Dictionary<String, Object>()
            {

                { nameof(key), key },
                { nameof(value), value }
            };

            var result = await this.InvokeMethodAsync<SystemSetting>("setSystemSetting", methodParameters, requestContext).ConfigureAwait(false);

            return result;
        }

        /// <summary>
        /// Sends only the store ID; the keys in these jukebox methods come from nameof.
        /// </summary>
        public async Task<List<UpcomingSong>> GetUpcomingJukeboxSongsForStoreAsync(int storeID, RequestContext requestContext = null)
        {
            var methodParameters = new Dictionary<string, Object>()
            {
                { nameof(storeID), storeID }
            };

            var result = await this.InvokeMethodAsync<List<UpcomingSong>>("getUpcomingJukeboxSongsForStore", methodParameters, requestContext).ConfigureAwait(false);

            return result;
        }

        /// <summary>
        /// Has no return value; completion means the request was accepted without an error object.
        /// </summary>
        public async Task RequestJukeboxSongForStoreAsync(int storeID, String songID, RequestContext requestContext = null)
        {
            var methodParameters = new Dictionary<String, Object>()
            {
                { nameof(storeID), storeID },
                { nameof(songID), songID }
            };

            await this.InvokeMethodAsync("requestJukeboxSongForStore", methodParameters, requestContext).ConfigureAwait(false);
        }

        public async Task SetUpcomingJukeboxSongsForDeviceAsync(String deviceUDID, IEnumerable<UpcomingSong> upcomingSongs, RequestContext requestContext = null)
        {
            // upcomingSongs is passed as given, without being copied into a list first.
            var methodParameters = new Dictionary<String, Object>()
            {
                { nameof(deviceUDID), deviceUDID },
                { nameof(upcomingSongs), upcomingSongs }
            };

            // The reply is read as a list of UpcomingSong and discarded; only success or an
            // APIException matters to the caller.
            await this.InvokeMethodAsync<List<UpcomingSong>>("setUpcomingJukeboxSongsForDevice", methodParameters, requestContext).ConfigureAwait(false);
        }

        public async Task<IEnumerable<JukeboxSongRequest>> GetJukeboxSongRequestsForDeviceAsync(String deviceUDID, RequestContext requestContext = null)
        {
            var methodParameters = new Dictionary<String, Object>()
            {
                { nameof(deviceUDID), deviceUDID }
            };

            // The deserialised List is handed back typed as IEnumerable.
            var result = await this.InvokeMethodAsync<List<JukeboxSongRequest>>("getJukeboxSongRequestsForDevice", methodParameters, requestContext).ConfigureAwait(false);

            return result;
        }
    }
}
