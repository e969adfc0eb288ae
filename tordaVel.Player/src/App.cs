/*
 * Bootstraps the Windows desktop player as a single instance. Main reads the minimise flags, takes
 * a machine-wide named mutex (or brings an already running copy to the front and exits), and then
 * runs the WPF application. The App constructor fills a service collection, moves it into an
 * Autofac container, stores the result in the static ServiceProvider that the rest of the class
 * resolves from, logs startup details and prepares the UI. Once running, the app swaps between the
 * login window and the main window, starts App Center and WinSparkle on startup, and cleans up
 * WinSparkle on exit.
 */
using Autofac;
using Autofac.Extensions.DependencyInjection;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Crashes;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Logging;
using tordaVel.Player.Services;
using tordaVel.Player.UI;
using tordaVel.Player.UI.Controllers;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using WelbeBex.Graphics;
using WelbeBex.Graphics.Icons;
using WelbeBex.Logging.LogDNA;
using WelbeBex.Xplat;
using WelbeBex.Xplat.UI;

namespace tordaVel.Player
{
    public class App : Application, IApplication, IUIApplication
    {
        /// <summary>
        /// Set only from command-line flags in Main. The login flag is read once, in the Startup
        /// handler; the main-window flag is cleared after the first PresentMainApp so later logins
        /// show the player normally.
        /// </summary>
        static bool startLoginWindowMinimised;
        static bool startMainWindowMinimised;

        #region Application lifecycle

        /// <summary>
        /// Native calls used only by a second instance to surface the window of the copy that is
        /// already running before it exits.
        /// </summary>
        [DllImport("user32.dll")]
        static extern bool ShowWindowAsync(HandleRef hWnd, int nCmdShow);

        [DllImport("user32.dll")]
        static extern bool SetForegroundWindow(IntPtr windowHandle);

        [STAThread]
        public static void Main(string[] args)
        {
            // Flags are trimmed and compared case-insensitively, and null entries are skipped by
            // the ?. operator. For example, " --START-PLAYER-MINIMISED" sets only
            // startMainWindowMinimised, while "--start-minimised" sets both flags and makes the
            // other two checks redundant.
            if(args is not null)
            {
                foreach(var arg in args)
                {
                    if(arg?.Trim().ToLower() == "--start-minimised")
                    {
                        startLoginWindowMinimised = true;
                        startMainWindowMinimised = true;
                    }
                    if(!startLoginWindowMinimised && arg?.Trim().ToLower() == "--start-login-minimised")
                    {
                        startLoginWindowMinimised = true;
                    }
                    if(!startMainWindowMinimised && arg?.Trim().ToLower() == "--start-player-minimised")
                    {
                        startMainWindowMinimised = true;
                    }
                }
            }

            // The mutex name comes from the assembly's GuidAttribute, and the Global\ prefix makes
            // it visible across all sessions on the machine, so only one copy can run per machine
            // rather than per user session.
            var guidAttribute = (GuidAttribute)Attribute.GetCustomAttribute(typeof(App).Assembly, typeof(GuidAttribute));
            var guid = $"Global\\{guidAttribute.Value}";

            // The using declaration keeps the mutex alive until Main returns, which happens after
            // app.Run ends, so the mutex is held for the whole life of the UI.
            using var mutex = new Mutex(false, guid);

            // WaitOne(0) tests ownership without blocking. If another process holds the mutex,
            // this copy looks for a different process named tordaVel, shows and focuses its main
            // window, and then returns without creating an App.
            if(!mutex.WaitOne(0, false))
            {
                var instance = Process.GetProcessesByName("tordaVel").FirstOrDefault(p => p.Id != Environment.ProcessId);
                if(instance is object)
                {
                    var handle = instance.MainWindowHandle;
                    ShowWindowAsync(new HandleRef(null, handle), 9);
                    SetForegroundWindow(instance.MainWindowHandle);
                }
                return;
            }

            var app = new App();
            // Application.Startup is raised from base.OnStartup, so the login window is created
            // and shown before the OnStartup override goes on to start App Center and WinSparkle.
            app.Startup += (a, b) => {
                app.MainWindow = new LoginController();
                if(startLoginWindowMinimised)
                {
                    app.MainWindow.WindowState = WindowState.Minimized;
                }
                app.MainWindow.Show();

                // See: https://stackoverflow.com/a/7348199
                var resourceDictionary = new ResourceDictionary();
                resourceDictionary.Source = new Uri("AppResources.xaml", UriKind.Relative);
                app.Resources.MergedDictionaries.Add(resourceDictionary);
            };
            // Run blocks until the WPF application shuts down.
            app.Run();
        }

        /// <summary>
        /// Assigned in the constructor before Initialise and InitialiseUI run. The DebugModeEnabled
        /// setter, the exception handlers and the later UI actions all resolve through this static
        /// property rather than the instance field.
        /// </summary>
        public static IServiceProvider ServiceProvider { get; private set; }

        #endregion
        #region Instance specifics

        bool debugModeEnabled;
        IServiceProvider serviceProvider;

        public App()
            : base()
        {
            // The handlers are attached before the container is built. The unhandled-exception
            // handler resolves its logger from the static ServiceProvider.
            AppDomain.CurrentDomain.FirstChanceException += OnFirstChanceException;
            AppDomain.CurrentDomain.UnhandledException += OnUnhandledException;

            var services = new ServiceCollection();

            // Order matters here. ConfigureLogging builds a temporary provider that needs
            // IApplication and ISettingsService from the shared registrations and IHardwareInfo
            // and IPlatformService from the native ones, so it has to run last.
            ConfigureSharedServices(services, this);
            ConfigureSharedUIServices(services, this);
            ConfigureNativeServices(services);
            ConfigureLogging(services);

            var builder = new ContainerBuilder();
            // Populate copies every Microsoft.Extensions registration into Autofac, and the
            // resulting AutofacServiceProvider becomes the one provider used for the rest of the
            // app.
            builder.Populate(services);

            serviceProvider = new AutofacServiceProvider(builder.Build());

            ServiceProvider = serviceProvider;

            var log = serviceProvider.GetRequiredService<ILogger<App>>();
            var settings = serviceProvider.GetRequiredService<ISettingsService>();
            Initialise(log, serviceProvider);
            // InitialiseUI sets DebugModeEnabled, and its setter reads the static ServiceProvider,
            // so this call depends on the assignment a few lines above.
            InitialiseUI(settings, new Bootstrapper.Configuration {
                HostInfo = new WelbeBex.Xplat.Windows.WindowsHostInfo(),
                BundledImagesBasePath = "Resources\\Images",
                BundledFontsBasePath = "Resources\\Fonts"
            });
        }

        #endregion

        #region IApplication properties

        /// <summary>
        /// Resolves to a tordaVel folder under the user's local application data folder. Initialise
        /// creates it at startup if it is missing.
        /// </summary>
        public string DataDirectory()
        {
            return Once<string>.Get(() => {
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "tordaVel");
            });
        }

        /// <summary>
        /// Resolves to a tordaVel folder under the system temp path, which Initialise also creates
        /// if it is missing.
        /// </summary>
        public string CacheDirectory()
        {
            return Once<string>.Get(() => {
                return Path.Combine(Path.GetTempPath(), "tordaVel");
            });
        }

        public string ResourceDirectory()
        {
            return Once<string>.Get(() => {
                return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources");
            });
        }

        /// <summary>
        /// Reads the entry assembly's version. The logging metadata and the issue reporter split
        /// this into Major.Minor.Build and a separate Revision.
        /// </summary>
        public Version Version
        {
            get
            {
                return Once<Version>.Get(() => {
                    return System.Reflection.Assembly.GetEntryAssembly().GetName().Version;
                });
            }
        }

        public bool DebugModeEnabled
        {
            get => debugModeEnabled;
            // The setter does work only when the value changes. It writes the new value to
            // settings first and then raises DebugModeChanged, so listeners that read settings see
            // the new value; setting the same value again does nothing.
            set
            {
                if (debugModeEnabled != value)
                {
                    debugModeEnabled = value;
                    ServiceProvider.GetRequiredService<ISettingsService>().DebugModeEnabled = value;
                    DebugModeChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public PlaybackController ModalPlaybackController { get; set; }
        public event EventHandler DebugModeChanged;

        #endregion

        #region Authentication

        /// <summary>
        /// The current main window is captured before MainWindowController is cleared. The cast
        /// yields null when the first window is missing or is not a MainWindowController.
        /// </summary>
        public void PresentLogin()
        {
            var mainWindow = (Windows.Count > 0 ? Windows[0] : null) as MainWindowController;

            MainWindowController = null;

            // The new login window is shown before the old window is closed, so at least one
            // window stays open throughout; under WPF's default shutdown mode, closing the last
            // window ends the application.
            MainWindow = new LoginController();
            MainWindow.Show();

            // Remove main window controller from the hierarchy
            mainWindow?.Close();
        }

        #endregion

        #region Presenting

        /// <summary>
        /// Expects the login window to be the first entry in Windows. The main window is shown
        /// before the login window is closed, for the same reason as in PresentLogin.
        /// </summary>
        public void PresentMainApp()
        {
            var loginController = Windows[0] as LoginController;
            MainWindowController = new MainWindowController();
            MainWindow = MainWindowController;
            // The minimise request applies only to the first main window shown after launch,
            // because the flag is cleared here.
            if(startMainWindowMinimised)
            {
                MainWindow.WindowState = WindowState.Minimized;
                startMainWindowMinimised = false;
            }
            MainWindow.Show();
            loginController?.Close();
        }

        public void OpenURL(Uri url)
        {
            try
            {
                // UseShellExecute hands the URL to the shell, so it opens in the user's default
                // handler. Any failure to start is swallowed.
                Process.Start(new ProcessStartInfo(url.AbsoluteUri) { UseShellExecute = true });
            }
            catch
            {
                // not handled on desktop
            }
        }

        #endregion

        #region Dependency injection

        void ConfigureNativeServices(IServiceCollection services)
        {
            // The same App instance is already registered as IApplication in
            // ConfigureSharedServices, so both interfaces resolve to this object.
            services.AddSingleton<IUIApplication>(this);

            // Device settings provider
            services.AddSingleton<IDeviceSettingsProvider, XMLDeviceSettingsProvider>();

            // Native services
            services.AddSingleton<IHardwareInfo, WindowsHardwareInfo>();
            services.AddSingleton<IPlatformService, WindowsPlatformService> ();
            services.AddSingleton<IUpdateService, WPFUpdateService>();
            services.AddSingleton<IAudioIOService, CSCoreAudioIOService>();
            // Transient, so every resolution creates a new audio player, while the other native
            // services here are singletons.
            services.AddTransient<Player.Audio.IAudioPlayer, Player.Audio.CSCorePlayer>();
            services.AddSingleton<INetworkService, NETStandardNetworkService>();
            services.AddSingleton<IAuthorisationService, WPFAuthorisationService>();
            services.AddSingleton<ILocationService, WiFiLocationService>();
            // This registration comes after the APIPlaybackPublishingService registration in
            // ConfigureSharedServices, so a single resolution of IPlaybackPublishingService
            // returns this later one.
            services.AddSingleton<IPlaybackPublishingService, NullPlaybackPublishingService>();
            services.AddSingleton<IArtworkService<WelbeBex.Xplat.UI.Image>, WPFArtworkService>();
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            // Initialise App Center analytics
            var settings = ServiceProvider.GetRequiredService<ISettingsService>();

            // Collects the App Center modules enabled in settings. AppCenter.Start is called only
            // when at least one is enabled, and the user ID is then set to the device ID.
            var services = new List<Type>();

            if(settings.AppCenterCrashesEnabled)
            {
                services.Add(typeof(Crashes));
            }

            if(settings.AppCenterAnalyticsEnabled)
            {
                services.Add(typeof(Microsoft.AppCenter.Analytics.Analytics));
            }

            if(services.Count > 0)
            {
                AppCenter.Start(settings.AppCenterSecret, services.ToArray());
                AppCenter.SetUserId(settings.DeviceID);
            }

            // We're free to initialise WinSparkle as we've given WPF everything it wants
            WinSparkle.Init();
        }

        /// <summary>
        /// Clean up after ourselves and leave the UI behind... good practice says that we should do this manually
        /// since this is a graphical app which probably won't be terminated down by the OS.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnExit(ExitEventArgs e)
        {
            // WinSparkle is cleaned up before base.OnExit raises the Exit event.
            WinSparkle.Cleanup();

            base.OnExit(e);
        }

        #endregion

        #region Error handling

        void OnFirstChanceException(object sender, FirstChanceExceptionEventArgs e)
        {
        }

        void OnUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // ExceptionObject is typed as object. Values that are Exceptions go through
            // ProcessUnhandledException; anything else is logged as a string, or with no details
            // when it is null.
            var log = ServiceProvider.GetRequiredService<ILogger<App>>();

            switch(e.ExceptionObject)
            {
                case Exception exception:
                    ProcessUnhandledException(exception);
                    break ;

                default:
                    log.Error("Unknown error: " + e.ExceptionObject?.ToString());
                    break;
            }
        }

        void ProcessUnhandledException(Exception ex)
        {
            var log = ServiceProvider.GetRequiredService<ILogger<App>>();
            // A XamlParseException is replaced by its inner exception, so the log shows the error
            // that made the XAML load fail. Only one level is unwrapped.
            if(ex is System.Windows.Markup.XamlParseException && ex.InnerException != null)
            {
                ex = ex.InnerException;
            }
            log.Error("Unhandled app exception: " + ex.Message, ex);
        }

        #endregion

        #region Logging

        /// <summary>
        /// Registers the platform-independent singletons, with the application instance exposed as
        /// IApplication.
        /// </summary>
        static void ConfigureSharedServices(IServiceCollection services, IApplication application)
        {
            services.AddSingleton<IApplication>(application);
            services.AddSingleton<ISettingsService, SettingsService>();
            services.AddSingleton<IAPIClient, APIClient>();
            services.AddSingleton<IDevicePingService, DevicePingService>();
            services.AddSingleton<ITaskRunnerService, TaskRunnerService>();
            services.AddSingleton<IAccountService, AccountService>();
            services.AddSingleton<IDatabaseService, SQLiteDatabaseService>();
            services.AddSingleton<IMediaLibraryService, MediaLibraryService>();
            services.AddSingleton<IAudioMediaDownloadService, AudioMediaDownloadService>();
            services.AddSingleton<IAnalyticsService, AnalyticsService>();
            services.AddSingleton<IPlaybackPublishingService, APIPlaybackPublishingService>();
        }

        static void ConfigureLogging(IServiceCollection services)
        {
            // The first AddLogging lets the temporary provider below be built. The instances it
            // hands out are separate objects from the ones later resolved from the Autofac
            // container.
            services.AddLogging();

            var built = services.BuildServiceProvider();
            var application = built.GetRequiredService<IApplication>();
            var settings = built.GetRequiredService<ISettingsService>();
            var hardware = built.GetRequiredService<IHardwareInfo>();
            var platform = built.GetRequiredService<IPlatformService>();

            // AddLogging runs this callback straight away. ClearProviders drops any providers
            // registered so far, and then only LogDNA and file logging are added, each depending
            // on its own setting.
            services.AddLogging((logging) => {

                var removeCategoryPrefixes = new[] { "tordaVel.Player.Services.", "tordaVel.Player." };

                logging.ClearProviders();
                logging.SetMinimumLevel(LogLevel.Debug);

                if(settings.LogDNALoggingEnabled)
                {
                    // LogDNA receives only Information and above, even though the overall minimum
                    // level is Debug. Category names have the listed namespace prefixes removed,
                    // and because "tordaVel.Player.Services." comes first in the array it is tried
                    // before the shorter prefix.
                    var config = new LogDNAOptions(settings.LogDNALoggingIngestionKey, "tordaVel.Player") {
                        HostName = "localhost",
                        MinimumLogLevel = LogLevel.Information,
                        RemoveCategoryPrefixes = removeCategoryPrefixes
                    };
                    config.Metadata.Add("udid", settings.DeviceID);
                    config.Metadata.Add("device", hardware.DeviceDescription);
                    // For example, a 1920 by 1080 screen gives "1920x1080", and a density of 1.5
                    // formats with the n2 format as "1.50" using the current culture's separator.
                    config.Metadata.Add("screenSize", $"{hardware.ScreenWidthPixels}x{hardware.ScreenHeightPixels}");
                    config.Metadata.Add("screenDensity", hardware.ScreenDensity.ToString("n2"));
                    config.Metadata.Add("operatingSystem", platform.Name);
                    config.Metadata.Add("operatingSystemVersion", platform.Version.ToString());
                    config.Metadata.Add("appPlatform", platform.Name);
                    // ToString(3) gives Major.Minor.Build, for example "2.4.1", and the revision
                    // is sent as its own field.
                    config.Metadata.Add("appVersion", application.Version.ToString(3));
                    config.Metadata.Add("appRevision", application.Version.Revision);
                    logging.AddLogDNA(config);
                }

                if(settings.FileLoggingEnabled)
                {
                    // Writes to files whose names start with "tordaVel-" in the logs directory.
                    // With periodicity None the file name does not roll by date, and entries are
                    // written in batches of up to 1000 at least every ten seconds.
                    logging.AddFile((config) => {
                        config.FileName = "tordaVel-";
                        config.LogDirectory = application.LogsDirectory();
                        config.Periodicity = NetEscapades.Extensions.Logging.RollingFile.PeriodicityOptions.None;
                        // A null queue size means the background queue in this rolling-file logger
                        // has no limit.
                        config.BackgroundQueueSize = null;
                        config.BatchSize = 1000;
                        config.FlushPeriod = TimeSpan.FromSeconds(10);
                    });
                }
            });
        }

        /// <summary>
        /// Initialises the logging.
        /// </summary>
        /// <param name="log">Log.</param>
        /// <param name="serviceProvider">Service provider.</param>
        void Initialise(ILogger log, IServiceProvider serviceProvider)
        {
            // The services come from the final Autofac provider. These log lines record the
            // environment at launch: version, user agent, OS, device ID, time zone, API URL and
            // the three working directories.
            var deviceInfo = serviceProvider.GetService<IHardwareInfo>();
            var osInfo = serviceProvider.GetService<IPlatformService>();
            var settings = serviceProvider.GetService<ISettingsService>();
            var apiClient = serviceProvider.GetService<IAPIClient>();

            log.Info("App bootstrapped & logger configured.");
            log.Info($"Version: {Version}");
            log.Info("User agent: " + this.UserAgent(deviceInfo, osInfo));
            log.Info($"OS: {osInfo.Name} {osInfo.Version}");
            log.Info($"Device: {deviceInfo.DeviceDescription}");
            log.Info($"Device ID (UDID): {settings.DeviceID}");
            log.Info($"Device timezone: {TimeZoneInfo.Local.Id}");
            log.Info($"Device time (local): {DateTimeOffset.Now}");
            log.Info($"Device time (UTC): {DateTimeOffset.UtcNow}");
            log.Info($"V2 API URL: {apiClient.BaseURL}");
            log.Info($"Data directory: {DataDirectory()}");
            log.Info($"Cache directory: {CacheDirectory()}");
            log.Info($"Logs directory: {this.LogsDirectory()}");
            log.Info($"Volume levelling enabled: {settings.VolumeLevellingEnabled}");

            // Directory.CreateDirectory also creates any missing parent folders and does nothing
            // if the folder already exists, so the Exists checks only decide whether a "Creating"
            // line is logged.
            using(log.BeginScope("App init"))
            {
                log.Info("Ensuring we have Data directory...");
                if(!Directory.Exists(DataDirectory()))
                {
                    log.Info("Creating Data directory...");
                    Directory.CreateDirectory(DataDirectory());
                }

                log.Info("Ensuring we have Cache directory...");
                if(!Directory.Exists(CacheDirectory()))
                {
                    log.Info("Creating Cache directory...");
                    Directory.CreateDirectory(CacheDirectory());
                }

                log.Info("Ensuring we have Logs directory...");
                if(!Directory.Exists(this.LogsDirectory()))
                {
                    log.Info("Creating Logs directory...");
                    Directory.CreateDirectory(this.LogsDirectory());
                }
            }
        }

        #endregion

        /// <summary>
        /// Set by PresentMainApp and cleared by PresentLogin, so it is non-null only while the main
        /// window is the active UI.
        /// </summary>
        public MainWindowController MainWindowController { get; set; }

        /// <summary>
        /// A flag to say whether we are in the process of logging out, i.e. unloading all playlists.
        /// </summary>
        public bool IsLoggingOut { get; set; }

        #region UI stuff

        /// <summary>
        /// Registers the icon service and the solid icon set it draws from. The Image extension
        /// below renders icons through this service.
        /// </summary>
        static void ConfigureSharedUIServices(IServiceCollection services, IApplication application)
        {
            services.AddSingleton<XIconService>();
            services.AddSingleton<IXIconSource, FontAwesomeProSolid>();
        }

        void InitialiseUI(
            ISettingsService settings,
            Bootstrapper.Configuration configuration)
        {
            // Maintain a single store of the debug mode enabled and disabled state
            DebugModeEnabled = settings.DebugModeEnabled;

            // Initialise bootstrapper
            Bootstrapper.Init(configuration);

            // Configure default Alert styles
            Alert.Configure(new Alert.Configuration {
                CornerRadius = 10,
                TitleFont = BrandFont.ProximaNovaBold(16),
                MessageFont = BrandFont.ProximaNovaRegular(16),

                ButtonCornerRadius = 10,
                PositiveButtonBackgroundColour = BrandColour.Pink,
                ButtonFont = BrandFont.ProximaNovaBold(16),

                UppercaseButtonText = true,

                MaximumWidth = 400
            });
        }
        #endregion

        public void LogOut(IAccountService account)
        {
            var settings = (ISettingsService) ServiceProvider.GetService(typeof(ISettingsService));
            var mediaDownloader = (IAudioMediaDownloadService) ServiceProvider.GetService(typeof(IAudioMediaDownloadService));

            // IsLoggingOut is true only while unloading, stopping playback and downloads, and
            // switching to the login window run. It is set back to false once PresentLogin
            // returns.
            this.IsLoggingOut = true;

            account.UnloadAsync(settings);

            // Stop everything if its playing
            PlaybackEngine.Instance.Stop();
            mediaDownloader.Stop();
            
            PresentLogin();
            this.IsLoggingOut = false;
        }

        public void OpenIssueReporter()
        {
            var hardware = (IHardwareInfo) App.ServiceProvider.GetService(typeof(IHardwareInfo));
            var platform = (IPlatformService) App.ServiceProvider.GetService(typeof(IPlatformService));
            var account = (IAccountService) App.ServiceProvider.GetService(typeof(IAccountService));
            var settings = (ISettingsService) App.ServiceProvider.GetService(typeof(ISettingsService));

            // Each value is URL-escaped before it goes into the query string, and a null value
            // becomes an empty string. For example, a client named "A&B" is sent as "A%26B", and
            // version 2.4.1 revision 57 is sent as appVersion=2.4.1.57.
            var clientName = Uri.EscapeDataString(account?.Client?.Name ?? string.Empty);
            var appVersion = $"{this.Version.Major}.{this.Version.Minor}.{this.Version.Build}";
            var appRevision = Version.Revision;
            var osVersion = Uri.EscapeDataString(platform.Version.ToString() ?? string.Empty);
            var device = Uri.EscapeDataString(hardware.DeviceDescription ?? string.Empty);
            var udid = Uri.EscapeDataString(settings.DeviceID ?? string.Empty);

            OpenURL(new Uri($"{settings.ReportIssueURL}?client={clientName}&appVersion={appVersion}.{appRevision}&osVersion={osVersion}&device={device}&udid={udid}"));
        }
    }

    public static class Extensions
    {
        /// <summary>
        /// Opens the alert over the WPF window that contains the controller's view, found with
        /// Window.GetWindow.
        /// </summary>
        public static void Open(this Alert alert, Player.UI.Controllers.ViewController fromViewController)
        {
            alert.Open(Window.GetWindow(fromViewController.View));
        }

        public static void DeselectRow(this IListView listView, RowPath rowPath, bool animated)
        {
        }

        /// <summary>
        /// The float size is cast to int, so a fractional size is truncated; for example, 15.9
        /// becomes 15. The colour is cast to the icon library's colour type before the lookup.
        /// </summary>
        public static WelbeBex.Xplat.UI.Image Image(this XIconService iconService, string iconName, float size, WelbeBex.Xplat.UI.Colour colour)
        {
            return (WelbeBex.Xplat.UI.Image) iconService.Get(iconName, (int) size, (XColour) colour);
        }
    }

    /// <summary>
    /// P/Invoke bindings for the native WinSparkle.dll using the cdecl convention. Functions that
    /// take LPWStr arguments use Unicode marshalling, and the rest use ANSI.
    /// </summary>
    class WinSparkle
    {
        /// <summary>
        /// A delegate passed as a function pointer must stay referenced on the managed side for as
        /// long as the native library may call it, or the garbage collector can reclaim it.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public delegate int WinSparkleCanShutdownCheckCallback();

        [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public delegate void WinSparkleRequestShutdownCallback();

        [DllImport("WinSparkle.dll", EntryPoint = "win_sparkle_set_can_shutdown_callback", CharSet = CharSet.Ansi, ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetCanShutdownCallback([MarshalAs(UnmanagedType.FunctionPtr)] WinSparkleCanShutdownCheckCallback cb);

        [DllImport("WinSparkle.dll", EntryPoint = "win_sparkle_set_shutdown_request_callback", CharSet = CharSet.Ansi, ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetShutdownRequestCallback([MarshalAs(UnmanagedType.FunctionPtr)] WinSparkleRequestShutdownCallback cb);

        [DllImport("WinSparkle.dll", EntryPoint = "win_sparkle_init", CharSet = CharSet.Ansi, ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern void Init();

        [DllImport("WinSparkle.dll", EntryPoint = "win_sparkle_cleanup", CharSet = CharSet.Ansi, ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern void Cleanup();

        [DllImport("WinSparkle.dll", EntryPoint = "win_sparkle_set_appcast_url", CharSet = CharSet.Ansi, ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetAppcastUrl([MarshalAs(UnmanagedType.LPStr)] string url);

        [DllImport("WinSparkle.dll", EntryPoint = "win_sparkle_set_app_details", CharSet = CharSet.Unicode, ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetAppDetails([MarshalAs(UnmanagedType.LPWStr)] string companyName, [MarshalAs(UnmanagedType.LPWStr)] string appName, [MarshalAs(UnmanagedType.LPWStr)] string appVersion);

        [DllImport("WinSparkle.dll", EntryPoint = "win_sparkle_set_app_build_version", CharSet = CharSet.Unicode, ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetAppBuildVersion([MarshalAs(UnmanagedType.LPWStr)] string build);

        [DllImport("WinSparkle.dll", EntryPoint = "win_sparkle_set_registry_path", CharSet = CharSet.Ansi, ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetRegistryPath([MarshalAs(UnmanagedType.LPStr)] string path);

        [DllImport("WinSparkle.dll", EntryPoint = "win_sparkle_check_update_with_ui", CharSet = CharSet.Ansi, ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern void CheckUpdateWithUI();

        [DllImport("WinSparkle.dll", EntryPoint = "win_sparkle_check_update_without_ui", CharSet = CharSet.Ansi, ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern void CheckUpdateWithoutUI();

        /// <summary>
        /// The state argument is passed to the native function as an int.
        /// </summary>
        [DllImport("WinSparkle.dll", EntryPoint = "win_sparkle_set_automatic_check_for_updates", CharSet = CharSet.Ansi, ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetAutomaticCheckForUpdates(int state);

    }
}
