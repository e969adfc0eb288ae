/*
 * Does for a MahApps MetroWindow what ViewController does for a screen: the window's content is an
 * XContainerView, and its title bar uses a template built here. On the first Loaded only, the load
 * hooks run in Shared, Native, PostShared order, because the handler then unsubscribes itself. The
 * unload hooks run when the window closes. There are no appear or disappear hooks. Services are
 * resolved from App.ServiceProvider as in ViewController, with Network in place of Database,
 * ArtworkService and Analytics.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MahApps.Metro.Controls;
using Microsoft.Extensions.Logging;
using tordaVel.Player.Services;
using WelbeBex.Xplat.UI.WPF;

namespace tordaVel.Player.UI.Controllers
{
    /// <summary>
    /// A window of the app, whose content is its view. Its title bar holds the app's logo (WindowTitleLogo) and the
    /// artist, title and album of what plays (ArtistTitleAlbum). Once the window has loaded it creates its views (Shared),
    /// lays them out (Native), then starts its work (PostShared); it unloads when it closes.
    /// </summary>
    public abstract class WindowController : MetroWindow
    {
        ILogger log;

        protected WindowController()
        {
            View = new XContainerView();
            Content = View;
            // Replaces the title bar's content with the template built by CreateTitleTemplate.
            TitleTemplate = CreateTitleTemplate();

            Loaded += OnLoaded;
            Closed += OnClosed;
        }

        public XContainerView View { get; }

        #region Services

        protected IUIApplication Application => Once<IUIApplication>.Get(() => (IUIApplication)App.ServiceProvider.GetService(typeof(IUIApplication)));
        protected ISettingsService Settings => Once<ISettingsService>.Get(() => (ISettingsService)App.ServiceProvider.GetService(typeof(ISettingsService)));
        protected IAccountService Account => Once<IAccountService>.Get(() => (IAccountService)App.ServiceProvider.GetService(typeof(IAccountService)));
        protected IHardwareInfo HardwareInfo => Once<IHardwareInfo>.Get(() => (IHardwareInfo)App.ServiceProvider.GetService(typeof(IHardwareInfo)));
        protected IMediaLibraryService MediaLibrary => Once<IMediaLibraryService>.Get(() => (IMediaLibraryService)App.ServiceProvider.GetService(typeof(IMediaLibraryService)));
        protected IAudioMediaDownloadService DownloadService => Once<IAudioMediaDownloadService>.Get(() => (IAudioMediaDownloadService)App.ServiceProvider.GetService(typeof(IAudioMediaDownloadService)));
        protected INetworkService Network => Once<INetworkService>.Get(() => (INetworkService)App.ServiceProvider.GetService(typeof(INetworkService)));
        protected ILogger Log => log ?? (log = (ILogger)App.ServiceProvider.GetService(typeof(ILogger<>).MakeGenericType(GetType())));

        #endregion

        /// <summary>
        /// Takes the keyboard focus away from the text field that has it.
        /// </summary>
        public void DismissKeyboard()
        {
            // Unlike ViewController.DismissKeyboard, it clears focus wherever in the window it is,
            // with the window itself as the focus scope.
            Keyboard.ClearFocus();
            FocusManager.SetFocusedElement(this, null);
        }

        #region Lifecycle

        public virtual void ViewDidLoadShared() { }
        public virtual void ViewDidLoadNative() { }
        public virtual void PostViewDidLoadShared() { }
        public virtual void ViewDidUnloadShared() { }
        public virtual void ViewDidUnloadNative() { }

        void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Unsubscribing first keeps the load hooks from running a second time if Loaded fires
            // again.
            Loaded -= OnLoaded;
            ViewDidLoadShared();
            ViewDidLoadNative();
            PostViewDidLoadShared();
        }

        /// <summary>
        /// A WPF window raises Closed once and cannot be shown again afterwards, so the unload
        /// hooks need no guard here.
        /// </summary>
        void OnClosed(object sender, EventArgs e)
        {
            ViewDidUnloadShared();
            ViewDidUnloadNative();
        }

        #endregion

        static DataTemplate CreateTitleTemplate()
        {
            // Each element is given its name both in the factory and as NameProperty, so it can be
            // found under that name in the applied template.
            var logo = new FrameworkElementFactory(typeof(Image), "WindowTitleLogo");
            logo.SetValue(NameProperty, "WindowTitleLogo");
            logo.SetValue(DockPanel.DockProperty, Dock.Left);
            // The logo is 30 high with 15 on each side.
            logo.SetValue(HeightProperty, 30.0);
            logo.SetValue(MarginProperty, new Thickness(15, 0, 15, 0));
            logo.SetValue(VerticalAlignmentProperty, VerticalAlignment.Center);

            var artistTitleAlbum = new FrameworkElementFactory(typeof(StackPanel), "ArtistTitleAlbum");
            artistTitleAlbum.SetValue(NameProperty, "ArtistTitleAlbum");
            artistTitleAlbum.SetValue(VerticalAlignmentProperty, VerticalAlignment.Center);

            // In the DockPanel, the logo is docked left, and the stack panel, as the last child,
            // fills the remaining width while LastChildFill keeps its default of true.
            var layout = new FrameworkElementFactory(typeof(DockPanel));
            layout.AppendChild(logo);
            layout.AppendChild(artistTitleAlbum);

            return new DataTemplate { VisualTree = layout };
        }
    }
}
