/*
 * Loads the signed-in account's user, client, subscription, licence, store and player
 * configuration, plus the client logo bytes and an API authentication token, preferring the API
 * and falling back to locally-stored copies. LoadAsync may authenticate first, then runs a fixed
 * sequence of loaders in which later steps read values set by earlier ones. If no token was
 * obtained up front, it authenticates after loading and, on success, runs the loaders one more
 * time. UnloadAsync clears the models, their stored copies and the credentials. LinkNewStoreAsync
 * needs a loaded client and licence, and it ends by refreshing the configuration.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using WelbeBex.Graphics;
using tordaVel.API.Client;
using tordaVel.API.Models;
using tordaVel.Player.Models;
using tordaVel.Player.Models.Extensions;
using User = tordaVel.Player.Models.User;
using Client = tordaVel.Player.Models.Client;
using Subscription = tordaVel.Player.Models.Subscription;
using License = tordaVel.Player.Models.License;
using Store = tordaVel.Player.Models.Store;
using PlayerConfiguration = tordaVel.Player.Models.PlayerConfiguration;

namespace tordaVel.Player.Services {
    /// <inheritdoc />
    public class AccountService : IAccountService {

        /// <summary>
        /// The API client is used for every remote call and holds the bound credentials. The
        /// application supplies the running version that LoadAsync compares with the stored
        /// minimum.
        /// </summary>
        public AccountService(ILogger<AccountService> log, IApplication application, IAPIClient api) {
            this.Log = log;
            this.Application = application;
            this.API = api;
        }

        private ILogger Log { get; }
        private IApplication Application { get; }
        private IAPIClient API { get; }

        /// <summary>
        /// Returns an AccountLoadResult carrying a message when authentication fails or any of the
        /// six models is missing, and AccountLoadResult.Success otherwise, even when the logo or
        /// token could not be obtained. The logo width and height are passed unchanged to the API
        /// logo request.
        /// </summary>
        public async Task<AccountLoadResult> LoadAsync(ISettingsService settings, string appUsername, string appPassword, CancellationToken cancellationToken, int logoWidth = 0, int logoHeight = 0) {
            // Reset so a failed load can't leave the previous account's models in place; the User
            // == null check inside the loop depends on this to force a fresh fetch. Configuration
            // is not reset here and is only replaced when a new one loads.
            User = null;
            Client = null;
            Subscription = null;
            License = null;
            Store = null;
            ClientLogoImage = null;
            AuthenticationToken = null;

            // True when either credential differs from the stored one, for example stored "a"/"x"
            // against supplied "a"/"y". When both match, authentication is left to the step after
            // the loaders.
            var authenticating = settings.Username != appUsername || settings.Password != appPassword;

            if (authenticating) {
                    // A null attempt means saving the attempt failed, because
                    // CreateLoginAttemptAsync catches its own exceptions. That is treated as a
                    // lost connection, so no token request is made.
                    var authenticationAttempt = await CreateLoginAttemptAsync(appUsername, appPassword, settings.DeviceID);
                    if (authenticationAttempt != null) {
                        // Setting username & password is what authenticates the API
                        API.BindCredentials(appUsername, appPassword);
                        // The token decides the outcome, and the attempt is saved again either way
                        // so the server records success or failure.
                        AuthenticationToken = await API.GenerateClientUserAuthenticationTokenAsync(appUsername, appPassword, cancellationToken);
                        if (AuthenticationToken != null) {

                            // UpdateLoginAttemptAsync only logs its own failures, so a failed
                            // update doesn't stop the load.
                            authenticationAttempt.Timestamp = DateTimeOffset.Now;
                            authenticationAttempt.Successful = true;
                            await UpdateLoginAttemptAsync(authenticationAttempt);
                        }
                        else {
                            
                            authenticationAttempt.Timestamp = DateTimeOffset.Now;
                            authenticationAttempt.Successful = false;
                            await UpdateLoginAttemptAsync(authenticationAttempt);

                            // Returns before any model is loaded, so every cached model stays
                            // null.
                            return new AccountLoadResult("Couldn't authenticate. Check your username and password.");
                        }
                    }
                    else {
                        // Assume APIException with FailureReasonCode==NoHealthyConnection because no login attempt was even made
                        return new AccountLoadResult("Couldn't authenticate. Check your internet connection.");
                    }
            }
            
            // Until the player is freshly installed, minApplicationVersion will be set because the last version that it was started with was captured.
            // This can lead the server to deny connectivity for removing the (freshly-installed) player from a device with no connectivity.
            var deviceUnregistered = settings.MinApplicationVersion != null && !this.Application.Version.IsGreaterOrEqualTo(settings.MinApplicationVersion?.ToString());

            // Forces the logo download further down even when the logo URI has not changed. It is
            // set when the running version fails the check against the stored minimum, or when a
            // logo URI is stored without any image bytes.
            var needsRefresh = deviceUnregistered || (settings.ClientLogoImageUri != null && settings.ClientLogoImageData == null);

            bool reload;
            // Runs once, or twice when authentication after loading succeeds. On the second pass
            // User and AuthenticationToken are already set, so neither the user fetch nor another
            // reload happens.
            do {
                reload = false;

                // No user?
                if (User == null) {
                    // Try the API
                    try {
                        Log.Info("Attempting to load user via the API...");
                        // Fetched with the plain credentials and saved locally so the fallback
                        // below can serve it when the API is unreachable.
                        User = new User(await this.API.GetClientUserWithCredentialsAsync(appUsername, appPassword, cancellationToken));
                        Log.Info("User loaded via the API.");
                        User.ToLocalStorage();
                    }
                    catch (Exception exception) {
                        Log.Warning("Error loading user via the API, so trying via locally-stored data...", exception);

                        try {
                            // Try locally
                            User = APIBackedModel<User, API.Models.ClientUser>.FromLocalStorage();
                            if (User == null) {
                                Log.Warning("User load via locally-stored data unsuccessful.");
                            }
                            else {
                                Log.Info("User loaded via locally-stored data.");
                            }
                        }
                        catch (Exception exc) {
                            Log.Warning("Failed to load user via locally-stored data.", exc);
                        }
                    }
                }

                // Starts true, so an API failure never marks the subscription as lapsed; only an
                // explicit false from the API changes it.
                var subscriptionIsCurrent = true;

                // The loaders run one after another in array order because the subscription loader
                // reads Client.ID, which the first loader sets. Each one catches its own
                // exceptions, so a failure in one still lets the rest run.
                foreach (var load in new Func<Task>[] {
                    async () => {
                        Log.Info("Taking the client from the user...");
                        // The client is taken only when the user's API model carries one;
                        // otherwise Client becomes null.
                        Client = User?.APIModel.Client == null ? null : User.Client;
                        Log.Info($"Client loaded: {Client != null}.");
                        Client?.ToLocalStorage();
                        // Makes the lambda fit the Func<Task> array even though it awaits no real
                        // work.
                        await Task.CompletedTask;
                    },
                    async () => {
                        try {
                            Log.Info("Attempting to load subscription via the API...");
                            // When Client is null, reading Client.ID throws inside this try, so
                            // the locally-stored subscription is used instead.
                            var apiSubscription = await this.API.GetSubscriptionForClientAsync(Client.ID, cancellationToken);
                            // A null result is only logged, and Subscription keeps its current
                            // value: null on the first pass, or the first pass's subscription on a
                            // reload.
                            if (apiSubscription == null) {
                                Log.Error("No subscription found for this client.");
                            }
                            else {
                                Log.Info("Subscription loaded via the API.");
                                Subscription = new Subscription(apiSubscription);
                                Subscription.ToLocalStorage();
                            }
                        }
                        catch (Exception exception) {
                            Log.Warning("Error loading subscription via the API, so trying via locally-stored data...", exception);
                            try {
                                Subscription = APIBackedModel<Subscription, API.Models.Subscription>.FromLocalStorage();
                                if (Subscription == null) {
                                    Log.Warning("Subscription load via locally-stored data unsuccessful.");
                                }
                                else {
                                    Log.Info("Subscription loaded via locally-stored data.");
                                }
                            }
                            catch (Exception exc) {
                                Log.Warning("Failed to load subscription via locally-stored data.", exc);
                            }
                        }
                        // Currency is checked only for a loaded subscription; a failed check
                        // leaves subscriptionIsCurrent true.
                        if (Subscription != null) {
                            try {
                                Log.Info("Attempting to validate that the subscription is current via the API...");
                                subscriptionIsCurrent = await this.API.IsSubscriptionCurrentAsync(Subscription.ID, cancellationToken);
                            }
                            catch (Exception exception) {
                                Log.Warning("Error loading subscription currency via the API, so assuming current.", exception);
                            }
                            Log.Info($"Subscription current: {subscriptionIsCurrent}.");
                        }
                    },
                    async () => {
                        try {
                            Log.Info("Attempting to load licence via the API...");
                            // The licence, configuration and store are all looked up by the device
                            // ID from settings, so they don't depend on the user or client loaded
                            // above.
                            var apiLicense = await this.API.GetLicenseForDeviceAsync(settings.DeviceID, cancellationToken);
                            if (apiLicense == null) {
                                Log.Error("No licence found for this device.");
                            }
                            else {
                                Log.Info("Licence loaded via the API.");
                                License = new License(apiLicense);
                                License.ToLocalStorage();
                            }
                        }
                        catch (Exception exception) {
                            Log.Warning("Error loading licence via the API, so trying via locally-stored data...", exception);
                            try {
                                License = APIBackedModel<License, API.Models.License>.FromLocalStorage();
                                if (License == null) {
                                    Log.Warning("Licence load via locally-stored data unsuccessful.");
                                }
                                else {
                                    Log.Info("Licence loaded via locally-stored data.");
                                }
                            }
                            catch (Exception exc) {
                                Log.Warning("Failed to load licence via locally-stored data.", exc);
                            }
                        }
                    },
                    async () => {
                        try {
                            Log.Info("Attempting to load configuration via the API...");
                            var apiConfiguration = await this.API.GetPlayerConfigurationForDeviceAsync(settings.DeviceID, cancellationToken);
                            if (apiConfiguration == null) {
                                Log.Error("No config found for this device.");
                            }
                            else {
                                Log.Info("Configuration loaded via the API.");
                                Configuration = new PlayerConfiguration(apiConfiguration);
                                Configuration.ToLocalStorage();
                            }
                        }
                        catch (Exception exception) {
                            Log.Warning("Error loading configuration via the API, so trying via locally-stored data...", exception);
                            try {
                                Configuration = APIBackedModel<PlayerConfiguration, API.Models.PlayerConfiguration>.FromLocalStorage();
                                if (Configuration == null) {
                                    Log.Warning("Configuration load via locally-stored data unsuccessful.");
                                }
                                else {
                                    Log.Info("Configuration loaded via locally-stored data.");
                                }
                            }
                            catch (Exception exc) {
                                Log.Warning("Failed to load configuration via locally-stored data.", exc);
                            }
                        }
                    },
                    async () => {
                        try {
                            Log.Info("Attempting to load store via the API...");
                            var apiStore = await this.API.GetStoreForDeviceAsync(settings.DeviceID, cancellationToken);
                            if (apiStore == null) {
                                // A missing store is only a warning here, but it still fails the
                                // required-models check after the loop.
                                Log.Warning("No store found for this device.");
                            }
                            else {
                                Log.Info("Store loaded via the API.");
                                Store = new Store(apiStore);
                                Store.ToLocalStorage();
                            }
                        }
                        catch (Exception exception) {
                            Log.Warning("Error loading store via the API, so trying via locally-stored data...", exception);
                            try {
                                Store = APIBackedModel<Store, API.Models.Store>.FromLocalStorage();
                                if (Store == null) {
                                    Log.Warning("Store load via locally-stored data unsuccessful.");
                                }
                                else {
                                    Log.Info("Store loaded via locally-stored data.");
                                }
                            }
                            catch (Exception exc) {
                                Log.Warning("Failed to load store via locally-stored data.", exc);
                            }
                        }
                    }
                }) {
                    // Awaited in turn, never concurrently, so the dependency of later loaders on
                    // Client holds.
                    await load();
                }

                // Authenticate the API with the username and password used if not authenticated yet
                if (AuthenticationToken == null) {
                    try {
                        API.BindCredentials(appUsername, appPassword);
                        AuthenticationToken = await API.GenerateClientUserAuthenticationTokenAsync(appUsername, appPassword, cancellationToken);
                        // A reload happens only when a token comes back. An exception leaves
                        // reload false, and the load goes on with whatever was loaded.
                        reload = AuthenticationToken != null;
                    }
                    catch (Exception exc) {
                        Log.Warning("Couldn't authenticate the API, so going on with what was loaded.", exc);
                    }

                    if (reload) {
                        // Try login attempt logging with those credentials, now that they have authenticated the API
                        try {
                            // The login attempt is recorded only after the credentials have
                            // already authenticated the API; failures here are logged and never
                            // change the result.
                            var authenticationAttempt = await CreateLoginAttemptAsync(appUsername, appPassword, settings.DeviceID);
                            if (authenticationAttempt != null) {
                                Log.Info($"Successful authentication status update...");
                                authenticationAttempt.Timestamp = DateTimeOffset.Now;
                                authenticationAttempt.Successful = true;
                                await UpdateLoginAttemptAsync(authenticationAttempt);
                                Log.Info("Successful authentication status updated.");
                            }
                            else {
                                Log.Warning($"Successful authentication status couldn't be updated. No login attempt obtained.");
                            }
                        }
                        catch (Exception exc) {
                            Log.Warning($"Successful authentication status couldn't be updated.", exc);
                        }
                    }
                }
            } while (reload);

            // All six models are required, while the logo and token are not. If any one is missing
            // the load stops, and the message includes the device ID.
            if (User == null || Client == null || Subscription == null || License == null || Store == null || Configuration == null) {
                Log.Warning("At least one of the initial models not loaded:");
                Log.Warning($"User: {User}");
                Log.Warning($"Client: {Client}");
                Log.Warning($"Subscription: {Subscription}");
                Log.Warning($"License: {License}");
                Log.Warning($"Store: {Store}");
                Log.Warning($"Configuration: {Configuration}");
                return new AccountLoadResult(
                    type: AccountLoadResultType.AccountNotSetupOnServer) {
                        Message = $"Your device could not login. Please ask your head office to login to the store and add a device with UDID {settings.DeviceID}.",
                    };
            }
            
            // The client's logo is at its own address under the API
            Uri logoImageUri = new Uri(this.API.BaseURL, $"clients/{Client.ID}/logo-light");
            // True when the computed logo URI differs from the stored one or no logo bytes are
            // stored. Example: an unchanged URI with stored bytes gives false, so the stored bytes
            // are reused unless needsRefresh is set.
            var stateChange =
                (logoImageUri != settings.ClientLogoImageUri) || (settings.ClientLogoImageData == null && logoImageUri != null)
            ;

            if (needsRefresh || stateChange) {

                Uri? imageUri;
                try {
                    imageUri = logoImageUri;
                    if (imageUri != null) {
                        Log.Info($"Attempting to load client logo from {imageUri}...");
                        // The URI is saved before the download starts, so after a failed download
                        // settings holds the new URI alongside whatever bytes it held before.
                        settings.ClientLogoImageUri = imageUri;
                        using (var logo = await this.API.GetClientLogoAsync(Client.ID, ClientLogoType.Light, logoWidth, logoHeight, cancellationToken))
                        using (var logoData = new System.IO.MemoryStream()) {
                            // The whole response stream is buffered in memory, and the same array
                            // is written to settings and exposed as ClientLogoImage.
                            await logo.CopyToAsync(logoData, cancellationToken);
                            ClientLogoImage = settings.ClientLogoImageData = logoData.ToArray();
                        }
                        Log.Info($"Loaded client logo, ({settings.ClientLogoImageData.Length:n0} B).");
                    }
                    else {
                        settings.ClientLogoImageUri = null;
                        Log.Info($"No client background image to load.");
                    }
                }
                catch (Exception exc) {
                    // A logo failure is logged only; LoadAsync still reports success.
                    Log.Error("Failed to load client logo.", exc);
                }
            }
            else {
                // Both size branches assign the stored bytes unchanged and differ only in their
                // log message; the stopwatch only feeds the logged timing.
                try {
                    Log.Info("Attempting to load stored image data from settings into in-memory image bitmap.");
                    var watch = new Stopwatch();
                    watch.Start();
                    if (logoWidth == 0 || logoHeight == 0) {
                        ClientLogoImage = settings.ClientLogoImageData;
                        Log.Info($"Full with and height stored image data size to in-memory image bitmap. W={logoWidth}, H={logoHeight}, time={watch.ElapsedMilliseconds}ms, ClientLogoImage.Length={ClientLogoImage?.Length}");
                    }
                    else {
                        ClientLogoImage = settings.ClientLogoImageData;
                        Log.Info($"Resized stored image data size to in-memory image bitmap. W={logoWidth}, H={logoHeight}, time={watch.ElapsedMilliseconds}ms, ClientLogoImage.Length={ClientLogoImage?.Length}");
                    }
                }
                catch (Exception exception) {
                    Log.Error("Failed to load stored client icon data into image bitmap.", exception);
                }
            }

            // Logged for diagnosis only, since a missing token does not fail the load.
            Log.Info($"API authenticated: {AuthenticationToken != null}.");

            return AccountLoadResult.Success;
        }

        /// <inheritdoc />
        public async Task UnloadAsync(ISettingsService settings) {
            // Nothing here awaits real work, so the method completes synchronously.
            await Task.CompletedTask;

            // Stored copies are cleared as well, so a later offline LoadAsync can't restore the
            // previous account from local storage.
            this.User?.ClearLocalStorage();
            this.User = null;

            this.Client?.ClearLocalStorage();
            this.Client = null;

            this.Subscription?.ClearLocalStorage();
            this.Subscription = null;

            this.License?.ClearLocalStorage();
            this.License = null;

            Configuration?.ClearLocalStorage();
            Configuration = null;

            Store?.ClearLocalStorage();
            Store = null;

            this.ClientLogoImage = null;

            // With the stored credentials cleared, the next LoadAsync sees credentials that differ
            // and authenticates again.
            settings.Username = null;
            settings.Password = null;
            this.API.RemoveCredentials();

            return;
        }

        /// <summary>
        /// Requires Client and License to be loaded, since it reads Client.ID, License.ID and
        /// License.UDID. Save and link failures are logged and then rethrown to the caller.
        /// </summary>
        public async Task LinkNewStoreAsync(string publicName, string headlessAccessCode) {
            // One 30-second token covers both the store save and the licence link.
            using var cancellationToken = new CancellationTokenSource(TimeSpan.FromSeconds(30));
            try {
                Log.Info("Saving new store to the database...");
                // The country code is fixed here rather than taken from a parameter.
                var apiModelWithID = await this.API.SaveStoreAsync(new API.Models.Store() {
                    ClientID = Client.ID,
                    PublicName = publicName,
                    HeadlessAccessCode = headlessAccessCode,
                    ISO2CountryCode = "AU"
                }, cancellationToken.Token);
                // Replaced with the model the server returns, which carries the new store's ID
                // needed for the link.
                Store = new tordaVel.Player.Models.Store(apiModelWithID);
            }
            catch (Exception exc) {
                Log.Error("Failed to create new store.", exc);
                throw exc;
            }
            if (Store != null) {
                try {
                    Log.Info("Linking this device to the new store...");
                    // The server link comes first, then the in-memory licence is updated to match;
                    // the licence's stored local copy is not rewritten here.
                    await this.API.LinkLicenseToStoreAsync(License.ID, Store.ID, cancellationToken.Token);
                    License.APIModel.StoreID = Store.ID;
                }
                catch (Exception exc) {
                    Log.Error($"Failed to link new store ID={Store.ID} to this device.", exc);
                    throw exc;
                }
                // The configuration is looked up by device, so it is reloaded to reflect the newly
                // linked store.
                await RefreshPlayerConfigurationAsync(deviceID: License.UDID);
            }
        }
        /// <summary>
        /// Has no cancellation token and no fallback to local storage. On failure or a null result
        /// the existing Configuration is kept.
        /// </summary>
        public async Task RefreshPlayerConfigurationAsync(string deviceID) {
            // Try the API
            try {
                Log.Info("Attempting to load configuration via the API...");
                var apiConfiguration = await this.API.GetPlayerConfigurationForDeviceAsync(deviceID: deviceID, CancellationToken.None);
                if (apiConfiguration == null) {
                    Log.Error("No config found for this device.");
                }
                else {
                    Log.Info("Configuration refreshed via the API.");
                    Configuration = new tordaVel.Player.Models.PlayerConfiguration(apiConfiguration);
                    Configuration.ToLocalStorage();
                }
            }
            catch (Exception exception) {
                Log.Warning("Error refreshing configuration via the API.", exception);
            }
        }

        /// <summary>
        /// These models are set only inside this class, by LoadAsync, UnloadAsync,
        /// LinkNewStoreAsync and RefreshPlayerConfigurationAsync, and are null until a load
        /// succeeds.
        /// </summary>
        public User? User { get; private set; }

        public Client? Client { get; private set; }

        public Subscription? Subscription { get; private set; }

        public License? License { get; private set; }

        public Store? Store { get; private set; }

        public PlayerConfiguration? Configuration { get; private set; }

        /// <summary>
        /// Raw logo bytes, either just downloaded or reused from settings.
        /// </summary>
        public byte[]? ClientLogoImage { get; private set; }

        /// <summary>
        /// Non-null only after GenerateClientUserAuthenticationTokenAsync returned a value during
        /// the current LoadAsync.
        /// </summary>
        public string? AuthenticationToken { get; private set; }
        
        /// <summary>
        /// Returns the attempt as saved by the server, or null on any exception. LoadAsync reads
        /// null as having no connection.
        /// </summary>
        private async Task<LoginAttempt?> CreateLoginAttemptAsync(string username, string password, string deviceID) {
            LoginAttempt? loginAttempt;
            try {
                // The API client's user agent supplies the app version, device, OS and platform
                // fields.
                var userAgent = API.UserAgent.Parse();
                var attempt = new LoginAttempt() {
                    AppType = AppType.Player,
                    AppVersion = userAgent.AppVersion?.ToString(),
                    Device = userAgent.Device,
                    OSVersion = userAgent.OperatingSystemVersion?.ToString(),
                    Platform = $"{userAgent.OperatingSystem} {userAgent.Platform}".Trim(),
                    UDID = deviceID,
                    UserAgent = userAgent.RawValue,
                    Username = username,
                    PasswordHash = password,
                };
                // Avoids a doubled platform string: an OS of "Android" with a matching platform
                // gives "Android" instead of "Android Android".
                if (userAgent.OperatingSystem == userAgent.Platform.ToString()) {
                    attempt.Platform = userAgent.OperatingSystem;
                }
                Log.Info("Creating user login attempt...");
                // Uses its own 10-second timeout, independent of the caller's cancellation token.
                loginAttempt = await this.API.SaveLoginAttemptAsync(attempt, new CancellationTokenSource(TimeSpan.FromSeconds(10)).Token);
            }
            catch (Exception exc) {
                Log.Warning("Failed to create user login attempt. Check exception.", exc);
                loginAttempt = null;
            }
            return loginAttempt;
        }

        /// <summary>
        /// Saves the same attempt object again with its updated timestamp and outcome. Exceptions
        /// are logged and never thrown, so recording a login never blocks it.
        /// </summary>
        private async Task UpdateLoginAttemptAsync(LoginAttempt loginAttempt) {
            try {
                Log.Info("Updating user login attempt...");
                await this.API.SaveLoginAttemptAsync(loginAttempt, new CancellationTokenSource(TimeSpan.FromSeconds(10)).Token);
                Log.Info("Updated user login attempt.");
            }
            catch (Exception exc) {
                Log.Warning("Failed to update user login attempt. Check exception.", exc);
            }
        }

    }

}
