/*
 * Extends the host contract with UI state and actions: shared playback and main-window
 * controllers, debug and logout flags, switching between login and the main app, opening URLs and
 * the issue reporter, and logging out an account.
 */
using System;
using tordaVel.Player.Models;
using tordaVel.Player.Services;
using tordaVel.Player.UI.Controllers;
using WelbeBex.Graphics.Icons;

namespace tordaVel.Player {
    public interface IUIApplication : IApplication {

        PlaybackController ModalPlaybackController { get; set; }

        bool DebugModeEnabled { get; set; }

        bool IsLoggingOut { get; set; }

        MainWindowController MainWindowController { get; set; }

        void PresentLogin();
        void PresentMainApp();

        void OpenURL(Uri url);
        void OpenIssueReporter();

        void LogOut(IAccountService account);

        /// <summary>
        /// Subscribers learn of DebugModeEnabled changes here; raising it is left to the
        /// implementer.
        /// </summary>
        event EventHandler DebugModeChanged;
    }
}
