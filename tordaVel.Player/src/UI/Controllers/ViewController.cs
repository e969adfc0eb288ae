/*
 * Gives each screen a WPF Grid whose child is an XContainerView and turns the Grid's Loaded and
 * Unloaded events into a set of overridable hooks. The load hooks run once per load cycle, in
 * Shared, Native, PostShared order, and the window is then watched for closing;
 * ViewWillAppearShared runs on each Loaded that follows a disappearance. Each Unloaded runs the
 * disappear hooks. A deferred check then unloads the controller only if it has not loaded again
 * and is not still in its NavigationController's stack. Services come from App.ServiceProvider
 * through Once<T>.Get.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Extensions.Logging;
using tordaVel.Player.Services;
using WelbeBex.Graphics.Icons;
using WelbeBex.Xplat.UI;
using WelbeBex.Xplat.UI.WPF;

namespace tordaVel.Player.UI.Controllers
{
    /// <summary>
    /// A screen, or a part of one: a grid that holds its view. The first time it is shown it creates its views (Shared),
    /// lays them out (Native), then starts its work (PostShared); it appears and disappears as it is shown and hidden,
    /// and unloads once it is taken away for good, or its window closes.
    /// </summary>
    public abstract class ViewController : Grid
    {
        /// <summary>
        /// Ensures the load hooks run once per load cycle. Unload resets it, so a controller loaded
        /// again later runs them again.
        /// </summary>
        bool viewLoaded;
        /// <summary>
        /// Pairs appear and disappear calls, because WPF can raise Loaded and Unloaded more than
        /// once for the same element.
        /// </summary>
        bool appeared;
        /// <summary>
        /// Kept so that Unload can detach OnWindowClosed from the same window it was attached to.
        /// </summary>
        Window window;
        ILogger log;

        protected ViewController()
        {
            View = new XContainerView();
            Children.Add(View);

            Loaded += OnLoaded;
            Unloaded += OnUnloaded;
        }

        public XContainerView View { get; }

        public string Title { get; set; }

        public NavigationController NavigationController { get; set; }

        #region Services

        /// <summary>
        /// Icon is static and public, so code without a controller instance can reach it too.
        /// </summary>
        public static XIconService Icon => Once<XIconService>.Get(() => (XIconService)App.ServiceProvider.GetService(typeof(XIconService)));

        protected IUIApplication Application => Once<IUIApplication>.Get(() => (IUIApplication)App.ServiceProvider.GetService(typeof(IUIApplication)));
        protected ISettingsService Settings => Once<ISettingsService>.Get(() => (ISettingsService)App.ServiceProvider.GetService(typeof(ISettingsService)));
        protected IAccountService Account => Once<IAccountService>.Get(() => (IAccountService)App.ServiceProvider.GetService(typeof(IAccountService)));
        protected IHardwareInfo HardwareInfo => Once<IHardwareInfo>.Get(() => (IHardwareInfo)App.ServiceProvider.GetService(typeof(IHardwareInfo)));
        protected IMediaLibraryService MediaLibrary => Once<IMediaLibraryService>.Get(() => (IMediaLibraryService)App.ServiceProvider.GetService(typeof(IMediaLibraryService)));
        protected IDatabaseService Database => Once<IDatabaseService>.Get(() => (IDatabaseService)App.ServiceProvider.GetService(typeof(IDatabaseService)));
        protected IAudioMediaDownloadService DownloadService => Once<IAudioMediaDownloadService>.Get(() => (IAudioMediaDownloadService)App.ServiceProvider.GetService(typeof(IAudioMediaDownloadService)));
        protected IArtworkService<WelbeBex.Xplat.UI.Image> ArtworkService => Once<IArtworkService<WelbeBex.Xplat.UI.Image>>.Get(() => (IArtworkService<WelbeBex.Xplat.UI.Image>)App.ServiceProvider.GetService(typeof(IArtworkService<WelbeBex.Xplat.UI.Image>)));
        protected IAnalyticsService Analytics => Once<IAnalyticsService>.Get(() => (IAnalyticsService)App.ServiceProvider.GetService(typeof(IAnalyticsService)));
        /// <summary>
        /// The logger is cached in log for each instance and built as ILogger&lt;T&gt; of the
        /// runtime type, so each subclass logs under its own category. log is filled only once the
        /// provider returns a non-null logger.
        /// </summary>
        protected ILogger Log => log ?? (log = (ILogger)App.ServiceProvider.GetService(typeof(ILogger<>).MakeGenericType(GetType())));

        #endregion

        public TView CreateView<TView>(ViewConfigurationDelegate<TView> configure = null) where TView : class => ViewExtensions.CreateView(this, configure);

        /// <summary>
        /// Takes the keyboard focus away from the text field that has it.
        /// </summary>
        public void DismissKeyboard()
        {
            // Clears focus only when the focused element is inside this controller, so a text
            // field on another screen keeps its focus.
            if (Keyboard.FocusedElement is DependencyObject focused && IsAncestorOf(focused))
            {
                Keyboard.ClearFocus();
                // ClearFocus only drops keyboard focus; this also clears the logical focus of this
                // controller's focus scope.
                FocusManager.SetFocusedElement(FocusManager.GetFocusScope(this), null);
            }
        }

        /// <summary>
        /// Tells the user the player's controls are locked while a timeblock of the playback schedule plays.
        /// </summary>
        public void ShowKioskModeError()
        {
            new Alert
            {
                Title = Strings.KioskModeAlertTitle,
                Message = Strings.KioskModeAlertMessageInformational,
                PrimaryButton = Strings.OKButtonLabel,
                Cancellable = true
            }.Open(this);
        }

        #region Lifecycle

        public virtual void ViewDidLoadShared() { }
        public virtual void ViewDidLoadNative() { }
        public virtual void PostViewDidLoadShared() { }
        public virtual void ViewWillAppearShared(bool animated) { }
        public virtual void ViewWillDisappearShared(bool animated) { }
        public virtual void ViewWillDisappearNative(bool animated) { }
        public virtual void ViewDidDisappearShared(bool animated) { }
        public virtual void ViewDidDisappearNative(bool animated) { }
        public virtual void ViewDidUnloadShared() { }
        public virtual void ViewDidUnloadNative() { }

        void OnLoaded(object sender, RoutedEventArgs e)
        {
            if (!viewLoaded)
            {
                viewLoaded = true;
                ViewDidLoadShared();
                ViewDidLoadNative();
                PostViewDidLoadShared();

                // GetWindow returns null when the controller is not yet in a window. In that case,
                // closing a window never calls Unload for this controller.
                window = Window.GetWindow(this);
                if (window != null)
                    window.Closed += OnWindowClosed;
            }

            if (!appeared)
            {
                appeared = true;
                ViewWillAppearShared(false);
            }
        }

        void OnUnloaded(object sender, RoutedEventArgs e)
        {
            // The disappear hooks run in this order, Shared before Native, and each gets animated
            // as false.
            if (appeared)
            {
                appeared = false;
                ViewWillDisappearShared(false);
                ViewWillDisappearNative(false);
                ViewDidDisappearShared(false);
                ViewDidDisappearNative(false);
            }

            // Taken away for good, rather than covered by another screen of its navigation stack or moved?
            Dispatcher.BeginInvoke(new Action(() =>
            {
                // BeginInvoke defers the check until the dispatcher is free. A controller that WPF
                // unloads and reloads in the same pass, as when it is moved, then sees IsLoaded as
                // true and keeps its views. A controller still in ViewControllers is only covered
                // by a later screen, so it stays loaded too.
                if (!IsLoaded && (NavigationController == null || !NavigationController.ViewControllers.Contains(this)))
                    Unload();
            }));
        }

        /// <summary>
        /// Closing the window unloads the controller even if it is still in a navigation stack.
        /// </summary>
        void OnWindowClosed(object sender, EventArgs e) => Unload();

        void Unload()
        {
            // Both OnWindowClosed and the deferred check can call Unload, and this guard makes the
            // second call do nothing.
            if (viewLoaded)
            {
                viewLoaded = false;
                if (window != null)
                    window.Closed -= OnWindowClosed;
                ViewDidUnloadShared();
                ViewDidUnloadNative();
            }
        }

        #endregion
    }
}
