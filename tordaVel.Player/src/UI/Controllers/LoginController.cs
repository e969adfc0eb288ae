/*
 * Drives the login window: it builds the branding header, credential form and a sign-up info
 * button, then runs the sign-in sequence. ViewDidLoadShared creates the views and hooks their
 * events, and ViewDidLoadNative places those same views into WPF grids, so it needs them to exist
 * already. PostViewDidLoadShared asks for location authorisation, then either logs in with stored
 * credentials or waits for the user. A login checks for an update, loads the account, enforces the
 * location lockout, reports the device location, then starts the shared services and recurring
 * tasks before handing over to the main app. The login button's enabled state is the shared flag
 * that gates both clicks and the Enter key.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using WelbeBex.Logging;
using WelbeBex.Xplat;
using WelbeBex.Xplat.Location;
using WelbeBex.Xplat.UI;
using WelbeBex.Xplat.UI.WPF;
using tordaVel.API.Client;
using tordaVel.Player.Models;
using tordaVel.Player.Services;
using tordaVel.Player.UI.Views;

namespace tordaVel.Player.UI.Controllers
{
    /// <summary>
    /// Also acts as the location service's authorisation handler, since PostViewDidLoadShared
    /// passes itself to RequestAuthorisationAsync.
    /// </summary>
    public class LoginController : WindowController, IAuthorisationRequestHandler
    {
        #region Interface references

        /// <summary>
        /// Created as abstract views in ViewDidLoadShared and given native layout in
        /// ViewDidLoadNative; brandingLayout is the only one built natively.
        /// </summary>
        LayoutGrid brandingLayout;
        IImageView logoView;
        IImageView clientLogoView;
        ILabel taglineLabel;
        ILabel formCaptionLabel;
        ITextField usernameField;
        ITextField passwordField;
        ITextButton loginButton;
        ISpinner loginProgressIndicator;
        ITextButton infoButton;

        #endregion

        #region Private properties

        /// <summary>
        /// Each service is looked up from App.ServiceProvider through Once&lt;T&gt;.Get and cast to
        /// its interface on access.
        /// </summary>
        IAPIClient API => Once<IAPIClient>.Get(() => (IAPIClient)App.ServiceProvider.GetService(typeof(IAPIClient)));
        ILocationService LocationService => Once<ILocationService>.Get(() => (ILocationService)App.ServiceProvider.GetService(typeof(ILocationService)));
        ITaskRunnerService TaskRunner => Once<ITaskRunnerService>.Get(() => (ITaskRunnerService)App.ServiceProvider.GetService(typeof(ITaskRunnerService)));

        #endregion

        #region Private constants

        /// <summary>
        /// The logo's size, also used to push the client logo 160 pixels (2 × 80) down before it is
        /// revealed.
        /// </summary>
        readonly WelbeBex.Xplat.UI.Size logoSize = new WelbeBex.Xplat.UI.Size(205, 80);
        readonly int formWidth = 220;
        readonly int fieldHeight = 45;
        /// <summary>
        /// Serves both as the bottom row height and as the info button's initial downward offset,
        /// so the button starts one full row lower.
        /// </summary>
        readonly int infoButtonHeight = 53;

        #endregion

        #region UI overrides

        /// <summary>
        /// Sets window chrome before any content loads: a 60-pixel title bar with no minimise or
        /// maximise buttons.
        /// </summary>
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);

            TitleBarHeight = 60;
            ShowMinButton = false;
            ShowMaxRestoreButton = false;
            WindowTitleBrush = Colour.White;
            NonActiveWindowTitleBrush = Colour.White;
        }

        #endregion

        #region UI lifecycle

        /// <summary>
        /// Depends on ViewDidLoadShared having filled the view fields; every AsNative call below
        /// would otherwise act on null.
        /// </summary>
        public override void ViewDidLoadNative()
        {
            base.ViewDidLoadNative();

            View.BackgroundColour = BrandColour.Blue;
            WindowButtonCommands.Foreground = BrandColour.DarkGrey;

            // Outer grid rows: a 150-pixel branding header, a star row for the form that takes the
            // remaining height, and a 53-pixel strip for the info button.
            var layout = new LayoutGrid();
            layout.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(150) });
            layout.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
            layout.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(infoButtonHeight) });
            View.AsNative<XContainerView>().Children.Add(layout);

            brandingLayout = new LayoutGrid()
            {
                Background = Colour.White,
            };
            // The branding grid has an 80-pixel spacer row, and every branding view goes into its
            // auto-sized second row.
            brandingLayout.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(80) });
            brandingLayout.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) });
            brandingLayout.SetRow(0);
            layout.Children.Add(brandingLayout);

            logoView.AsNative<XImageView>(view => {
                view.Margin = new Thickness(15, 15, 0, 15);
                view.HorizontalAlignment = HorizontalAlignment.Center;
                view.Width = logoSize.Width;
                view.Height = logoSize.Height;
                view.SetRow(1);
                brandingLayout.Children.Add(view);
            });
            clientLogoView.AsNative<XImageView>(view => {
                view.Margin = new Thickness(0, 0, 15, 15);
                view.HorizontalAlignment = HorizontalAlignment.Center;
                view.Width = 100;
                view.Height = 50;
                // Starts the client logo transparent and shifted down; PresentClientLogo later
                // fades in only its opacity.
                view.RenderTransform = new TranslateTransform(0, logoSize.Height * 2);
                view.Opacity = 0.0;
                view.SetRow(1);
                view.SetColumn(1);
                brandingLayout.Children.Add(view);
            });
            taglineLabel.AsNative<XLabel>(view => {
                view.Margin = new Thickness(0, 10, 0, 15);
                view.HorizontalGravity = HorizontalGravity.Center;
                view.SetRow(1);
                brandingLayout.Children.Add(view);
            });

            // Four auto rows stack the caption, username, password and button holder in a column
            // 250 pixels wide.
            var formLayout = new LayoutGrid
            {
                Width = 250,
            };
            formLayout.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
            formLayout.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
            formLayout.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
            formLayout.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
            formLayout.SetRow(1);
            layout.Children.Add(formLayout);

            formCaptionLabel.AsNative<XLabel>(view => {
                view.Margin = new Thickness(0, 15, 0, 0);
                view.SetRow(0);
                formLayout.Children.Add(view);
            });
            usernameField.AsNative<XTextField>(view => {
                view.Margin = new Thickness(0, 5, 0, 0);
                view.Height = fieldHeight;
                view.SetRow(1);
                formLayout.Children.Add(view);
            });
            passwordField.AsNative<XTextField>(view => {
                view.Margin = new Thickness(0, 5, 0, 0);
                view.Height = fieldHeight;
                view.SetRow(2);
                formLayout.Children.Add(view);
            });

            // The button and spinner share one grid cell, so the right-aligned 30-pixel spinner is
            // drawn over the right end of the button.
            var buttonHolder = new LayoutGrid();
            buttonHolder.SetRow(3);
            formLayout.Children.Add(buttonHolder);

            loginButton.AsNative<XTextButton>(view => {
                view.Height = fieldHeight;
                view.Margin = new Thickness(0, 5, 0, 0);
                buttonHolder.Children.Add(view);
            });

            loginProgressIndicator.AsNative<XSpinner>(view => {
                view.Width = 30;
                view.Height = 30;
                view.Margin = new Thickness(0, 5, 8, 0);
                view.HorizontalAlignment = HorizontalAlignment.Right;
                buttonHolder.Children.Add(view);
            });

            infoButton.AsNative<XTextButton>(view => {
                // Offsets the button by exactly its row height so it starts outside its row;
                // PresentInfoButton slides it back to 0.
                view.RenderTransform = new TranslateTransform(0, infoButtonHeight);
                view.SetRow(2);
                layout.Children.Add(view);
            });
        }

        /// <summary>
        /// Only restores the window from minimised; a window in any other state is left as it is.
        /// </summary>
        void FocusLoginWindow()
        {
            if (WindowState == WindowState.Minimized)
                WindowState = WindowState.Normal;
        }

        /// <summary>
        /// Enter is always handled here and never reaches the base handler. It starts a login only
        /// when the button is enabled, meaning both fields hold text and no login has disabled it.
        /// </summary>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                if (loginButton.IsEnabled)
                {
                    DoLogin();
                }
                return;
            }

            base.OnPreviewKeyDown(e);
        }

        /// <summary>
        /// Unhides the info button and animates its Y offset from 53 to 0 over 0.3 s.
        /// </summary>
        void PresentInfoButton()
        {
            infoButton.AsNative<XTextButton>(view => {
                view.IsHidden = false;
                view.RenderTransform.BeginAnimation(TranslateTransform.YProperty, new DoubleAnimation { To = 0.0, Duration = new Duration(TimeSpan.FromSeconds(0.3)) });
            });
        }

        /// <summary>
        /// Moves the main logo to the window's top-left at half size and fades in the client logo,
        /// both over 0.3 s.
        /// </summary>
        void PresentClientLogo()
        {
            var animationDuration = new Duration(TimeSpan.FromSeconds(0.3));

            logoView.AsNative<XImageView>(view => {
                // Takes the logo's current position in window coordinates, which the animation
                // targets below are computed from.
                var position = view.TransformToAncestor(this).Transform(new System.Windows.Point(0, 0));
                var translate = new TranslateTransform(0, 0);
                var scale = new ScaleTransform(1, 1);

                // Translate comes before scale in the group, so the 0.5 scale also halves the
                // translation. With the logo at X = 100, the X target is -158; scaled, the
                // top-left moves by -79 and ends at window x = 21. Y works the same way and ends
                // at 11.5.
                var group = new TransformGroup();
                group.Children.Add(translate);
                group.Children.Add(scale);

                view.RenderTransform = group;

                translate.BeginAnimation(TranslateTransform.XProperty, new DoubleAnimation(-position.X * 2 + 42, animationDuration));
                translate.BeginAnimation(TranslateTransform.YProperty, new DoubleAnimation(-position.Y * 2 + 23, animationDuration));
                scale.BeginAnimation(ScaleTransform.ScaleXProperty, new DoubleAnimation(0.5, animationDuration));
                scale.BeginAnimation(ScaleTransform.ScaleYProperty, new DoubleAnimation(0.5, animationDuration));
            });
            clientLogoView.AsNative<XImageView>(view => {
                view.BeginAnimation(OpacityProperty, new DoubleAnimation(1.0, animationDuration));
            });
        }
        #endregion

        #region IAuthorisationRequestHandler implementation

        /// <summary>
        /// Grants every request straight away without prompting, whatever the kind or reason.
        /// </summary>
        async Task<AuthorisationStatus> RequestAuthorisationNativeAsync(AuthorisationKind kind, string reason)
        {
            await Task.CompletedTask;
            return AuthorisationStatus.Authorised;
        }

        /// <summary>
        /// Explicit interface implementation; it only forwards to the method above.
        /// </summary>
        async Task<AuthorisationStatus> IAuthorisationRequestHandler.RequestAuthorisationAsync(AuthorisationKind kind, string reason)
        {
            return await RequestAuthorisationNativeAsync(kind, reason);
        }
        #endregion

        #region ViewController lifecycle

        /// <summary>
        /// Creates all views and wires their events; ViewDidUnloadShared removes these same
        /// handlers.
        /// </summary>
        public override void ViewDidLoadShared()
        {
            base.ViewDidLoadShared();

            try
            {
                Log.Info("Checking for a pending log request.");
                // The returned task is not awaited, so the catch covers only exceptions thrown
                // synchronously by the call.
                TaskRunner.CheckForLogRequestAsync();
            }
            catch (Exception ex)
            {
                Log.Warning("Failed processing any pending log request.", ex);
            }

            logoView = this.CreateView<IImageView>(view => {
                view.Image = WelbeBex.Xplat.UI.Image.FromBundle("logo");
            });
            clientLogoView = this.CreateView<IImageView>(view => {
                view.ScaleMode = ImageScaleMode.AspectFit;
            });
            taglineLabel = this.CreateView<Views.Label>(view => {
                view.Font = BrandFont.ProximaNovaBold(16);
                view.Text = Strings.Tagline;
            });
            formCaptionLabel = this.CreateView<Views.Label>(view => {
                view.Font = BrandFont.CachetMedium(17);
                view.TextColour = Colour.White;
                view.Text = Strings.LoginFormCaption;
            });

            usernameField = this.CreateView<TextField>(view => {
                view.PlaceholderText = Strings.LoginUsernameFieldPlaceholder;
                view.TextChanged += OnTextFieldChanged;
            });
            passwordField = this.CreateView<TextField>(view => {
                view.PlaceholderText = Strings.LoginPasswordFieldPlaceholder;
                view.IsMasked = true;
                view.TextChanged += OnTextFieldChanged;
            });

            // The button starts disabled; OnTextFieldChanged enables it once both fields have
            // non-blank text.
            loginButton = this.CreateView<TextButton>(view => {
                view.IsEnabled = false;
                view.Text = Strings.LoginButtonLabelDefault;
                view.Actioned += OnLoginButtonActioned;
            });
            loginProgressIndicator = this.CreateView<Spinner>(view => {
            });

            // Hidden until PresentInfoButton runs, which happens only when no stored credentials
            // exist.
            infoButton = this.CreateView<TextButton>(view => {
                view.IsHidden = true;
                view.CornerRadius = 0;
                view.BackgroundColour = BrandColour.Pink;
                view.HighlightedBackgroundColour = BrandColour.Pink.DarkerShade();
                view.TextColour = Colour.White;
                view.Text = Strings.LoginInfoButtonLabel;
                view.Actioned += OnInfoButtonActioned;
            }); 
        }

        /// <summary>
        /// Asks for location authorisation first, using this controller as the handler, and
        /// monitors location only if it is granted. Stored credentials trigger an automatic login;
        /// otherwise the window is restored and the sign-up button revealed.
        /// </summary>
        public async override void PostViewDidLoadShared()
        {
            base.PostViewDidLoadShared();

            Log.Info("Starting location services.");
            AuthorisationStatus authStatus = await LocationService.RequestAuthorisationAsync(this);
            if (authStatus == AuthorisationStatus.Authorised)
            {
                LocationService.StartMonitoringLocation();
            }

            var username = Settings.Username;
            var password = Settings.Password;
            // Both stored values must be non-null; if either is missing, the user gets the manual
            // path.
            if (username != null && password != null)
            {
                usernameField.Text = username;
                passwordField.Text = password;
                DoLogin();
            }
            else
            {
                FocusLoginWindow();
                PresentInfoButton();
            }
        }

        /// <summary>
        /// Removes the four handlers added in ViewDidLoadShared before the base unload runs.
        /// </summary>
        public override void ViewDidUnloadShared()
        {
            loginButton.Actioned -= OnLoginButtonActioned;
            usernameField.TextChanged -= OnTextFieldChanged;
            passwordField.TextChanged -= OnTextFieldChanged;
            infoButton.Actioned -= OnInfoButtonActioned;

            base.ViewDidUnloadShared();
        }

        #endregion

        #region Event handlers

        /// <summary>
        /// Starts the login and discards its task, so callers neither wait for it nor see its
        /// exceptions.
        /// </summary>
        void DoLogin()
        {
            _ = DoLoginAsync();
        }

        /// <summary>
        /// Puts the form into its busy state, then works through the login steps. It resets the
        /// button and spinner only when the login fails or is blocked.
        /// </summary>
        async Task DoLoginAsync()
        {
            DismissKeyboard();
            loginButton.Text = Strings.LoginButtonLabelActive;
            loginButton.IsEnabled = false;
            loginProgressIndicator.Start();

            // When an update is being processed, this returns early and leaves the button disabled
            // and the spinner running.
            if (await CheckForUpdateAsync())
                return;

            try
            {
                bool isDifferentAccount = await LoadAccountAsync();

                // Lockout applies only when location is not authorised and the client
                // configuration enables it; the user gets an alert and the form is reset.
                if (LocationService.AuthorisationStatus != AuthorisationStatus.Authorised && Settings.Configuration.LocationLockoutEnabled)
                {
                    Log.Warning("Location services haven't been authorised, and location lockout is active for this client. Letting user know they can't continue.");
                    var message = string.Format(Strings.LoginLocationServicesDisabledAlertMessage, LocationService.LocationServicesDisabledMessage);
                    new Alert{
                        Title = Strings.LoginLocationServicesDisabledAlertTitle,
                        Message = message,
                        PrimaryButton = Strings.OKButtonLabel
                    }.Open(this);
                }
                else
                {
                    await UpdateDeviceLocationAsync();

                    Log.Info("All done, presenting main app UI.");
                    // ShowMainApp's task is not awaited, so this method returns while service
                    // setup is still running.
                    ShowMainApp(isDifferentAccount);
                    return;
                }
            }
            catch (FriendlyError ex)
            {
                new Alert{
                    Title = Strings.LoginFailureAlertTitle,
                    Message = ex.Message,
                    PrimaryButton = Strings.OKButtonLabel
                }.Open(this);
            }

            FocusLoginWindow();
            loginProgressIndicator.Stop();
            loginButton.Text = Strings.LoginButtonLabelDefault;
            loginButton.IsEnabled = true;
        }

        /// <summary>
        /// Returns true only when update info exists and ProcessUpdateAsync reports it handled the
        /// update. A null result or any exception returns false, so the login goes on.
        /// </summary>
        async Task<bool> CheckForUpdateAsync()
        {
            var processed = false;

            try
            {
                Log.Info("Checking update info via the API…");
                var updateService = (IUpdateService)App.ServiceProvider.GetService(typeof(IUpdateService));
                // Sends the device ID and the revision part of the application version.
                var updateInfo = await updateService.CheckForUpdateAsync(Settings.DeviceID, Application.Version.Revision);

                if (updateInfo != null)
                {
                    // If the update process determines an update is needed, then we set
                    // this to true. This will halt further processing of the login request.
                    processed = await updateService.ProcessUpdateAsync(updateInfo);
                }
            }
            catch (Exception ex)
            {
                Log.Error("Update check unexpectedly failed. See exception. Continuing login anyway.", ex);
            }

            return processed;
        }

        /// <summary>
        /// Does nothing when location lookup is turned off in settings. Failures are logged and
        /// never stop the login.
        /// </summary>
        async Task UpdateDeviceLocationAsync()
        {
            if (!Settings.LocationLookupEnabled)
            {
                await Task.CompletedTask;
                return;
            }
            try
            {
                Log.Info("Trying to ascertain device location.");
                var authStatus = LocationService.AuthorisationStatus;
                // Waits 10 s when authorisation is still undetermined, otherwise the configured
                // wait. The one token bounds both the location request and the upload, so their
                // combined time shares this limit.
                var locationCancellationToken = new CancellationTokenSource(authStatus == AuthorisationStatus.NotDetermined ? TimeSpan.FromSeconds(10) : Settings.LocationServicesWait);
                
                var location = await LocationService.RequestLocationAsync(locationCancellationToken.Token);
                if (location != null)
                {
                    Log.Info($"Current device location is {location}.");
                    // Uploads latitude, longitude and horizontal accuracy for this device ID.
                    await API.UpdateLocationForDeviceAsync(Settings.DeviceID, location.Coordinate.Latitude, location.Coordinate.Longitude, location.HorizontalAccuracy, locationCancellationToken.Token);
                }
                else
                {
                    Log.Info("No device location could be ascertained.");
                }

                //User has logged in so shutdown location services
                Log.Info("Stopping location services.");
                // Reached only without an exception, so a failed lookup or upload leaves
                // monitoring running.
                LocationService.StopMonitoringLocation();
            }
            catch (Exception ex)
            {
                Log.Error("Location lookup failed. Check exception!", ex);
            }
        }

        /// <summary>
        /// Signs in with the field contents and returns whether the signed-in account differs from
        /// the previous one.
        /// </summary>
        async Task<bool> LoadAccountAsync()
        {
            // Checked if whoever is logging in is logging in on the same account.
            // If this is the case, the user might not appreciate a playlist that's in progress being refreshed.
            // We tell the main app this to avoid the refresh.
            var previousAccount = (User: Account.User?.ID, Client: Account.Client?.ID, Store: Account.Store?.ID);

            // Any exception from the load becomes an invalid-credentials FriendlyError; the
            // original is only logged.
            AccountLoadResult result;
            try
            {
                result = await Account.LoadAsync(Settings, usernameField.Text, passwordField.Text, CancellationToken.None);
            }
            catch (Exception ex)
            {
                Log.Error("Account load failed. Check exception.", ex);
                throw new FriendlyError(Strings.LoginFailureInvalidCredentials);
            }

            // A non-success result that is AccountNotSetupOnServer maps to the invalid-device
            // message; every other type maps to invalid credentials.
            if (result.Type != AccountLoadResultType.Success)
            {
                if (result.Type == AccountLoadResultType.AccountNotSetupOnServer)
                    throw new FriendlyError(Strings.LoginFailureInvalidDevice);
                else
                    throw new FriendlyError(Strings.LoginFailureInvalidCredentials);
            }

            // Credentials are saved only after a successful load, so failed attempts never
            // overwrite the stored ones.
            Settings.Username = usernameField.Text;
            Settings.Password = passwordField.Text;

            // True on first login, when there was no previous user, or when the user, client or
            // store ID changed. Previous (5, 2, 9) against new (5, 2, 9) gives false; a new store
            // ID of 10 gives true.
            bool isDifferentAccount = previousAccount.User == null
                                   || previousAccount.User != Account.User?.ID
                                   || previousAccount.Client != Account.Client?.ID
                                   || previousAccount.Store != Account.Store?.ID;

            Settings.Password = passwordField.Text;

            // Stamps the current UTC time as the last automated sync.
            Settings.LastAutomatedSyncDate = DateTime.UtcNow;

            return isDifferentAccount;
        }

        /// <summary>
        /// Reveals the client logo when the account supplies one, then initialises shared services
        /// and starts the recurring tasks before presenting the main app.
        /// </summary>
        async Task ShowMainApp(bool forcePlaylistRefresh)
        {
            if (Account.ClientLogoImage != null)
            {
                clientLogoView.Image = WelbeBex.Xplat.UI.Image.FromData(Account.ClientLogoImage, 2f);
                PresentClientLogo();
            }

            //Audio hardware is initialised from  login so available for all services
            var audioIOService = (IAudioIOService)App.ServiceProvider.GetService(typeof(IAudioIOService));
            // Audio and database start-up failures are written to the console only, and setup
            // carries on.
            try
            {
                await audioIOService.InitialiseAsync();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }

            var databaseService = (IDatabaseService)App.ServiceProvider.GetService(typeof(IDatabaseService));

            try
            {
                await databaseService.InitialiseAsync();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }

            // Intervals: library sync every 60 min with an always-active schedule, ping every 30
            // s, log-request check every 5 min, playback schedule check every 10 s, configuration
            // refresh every 30 min, analytics upload every 60 min.
            using (Log.BeginScope("Recurring tasks"))
            {
                var taskRunnerService = (ITaskRunnerService)App.ServiceProvider.GetService(typeof(ITaskRunnerService));
                taskRunnerService.StartRecurringMediaLibrarySync(Log, TimeSpan.FromMinutes(60), ActiveSchedule.Always);
                taskRunnerService.StartRecurringDevicePing(Log, TimeSpan.FromSeconds(30));
                taskRunnerService.StartRecurringLogRequestCheck(Log, TimeSpan.FromMinutes(5));
                taskRunnerService.StartRecurringPlaybackActiveScheduleCheck(Log, TimeSpan.FromSeconds(10));
                taskRunnerService.StartRecurringPlayerConfigurationRefresh(Log, TimeSpan.FromMinutes(30));
                taskRunnerService.StartRecurringTrackedAnalyticsEventsUpload(Log, TimeSpan.FromMinutes(60));
            }

            // The button stays disabled in its success state; the spinner stops and the main app
            // is presented in a callback deferred by Async.DoAfter with an argument of 1.
            loginButton.Text = Strings.LoginButtonLabelSuccess;
            loginButton.IsEnabled = false;
            Async.DoAfter(1, ()=> {
                loginProgressIndicator.Stop();
                Application.PresentMainApp();
            });
        }

        /// <summary>
        /// The button is enabled only if both fields contain something other than whitespace; a
        /// username "ann" with password "   " keeps it disabled.
        /// </summary>
        void OnTextFieldChanged(object sender, WelbeBex.Xplat.UI.TextChangedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(usernameField.Text) || string.IsNullOrWhiteSpace(passwordField.Text))
            {
                loginButton.IsEnabled = false;
                return;
            }

            loginButton.IsEnabled = true;
        }

        void OnLoginButtonActioned(object sender, EventArgs e)
        {
            DoLogin();
        }

        /// <summary>
        /// Opens the configured sign-up address; the string is parsed as a Uri first.
        /// </summary>
        void OnInfoButtonActioned(object sender, EventArgs e)
        {
            Application.OpenURL(new Uri(Settings.SignUpURL));
        }
        #endregion

    }
}
