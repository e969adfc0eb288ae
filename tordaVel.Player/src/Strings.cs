/*
 * Holds the English text the player shows, as constants grouped by screen: general labels, the
 * menu, log-in, lists, playback, downloads, account, preferences, contact and about. Screens read
 * them directly; ArtistListController, BPMListController, SongListController and
 * ViewController.ShowKioskModeError all do. Because they are const, the compiler copies each value
 * into the code that uses it, so a change here reaches another assembly only once that assembly is
 * rebuilt. Texts holding {0} or {1} are composite format strings and need their values formatted
 * in before they are shown.
 */
namespace tordaVel.Player
{
    /// <summary>
    /// The player's text, in English.
    /// </summary>
    public static class Strings
    {
        #region General
        /// <summary>
        /// Button and alert texts shared across screens. OKButtonLabel is the primary button of the
        /// kiosk-mode alert in ViewController.ShowKioskModeError.
        /// </summary>
        public const string OKButtonLabel = "OK";
        public const string CancelButtonLabel = "Cancel";
        public const string ClearButtonTitle = "Clear";
        public const string ConfirmationAlertTitle = "Are you sure?";
        public const string UnknownErrorMessage = "Something went wrong.";
        /// <summary>
        /// MissingMetadataString is a general fallback text. The playback screen has its own
        /// fallbacks, PlaybackMediaUnknownTitle and PlaybackMediaUnknownArtist, so changing this
        /// one leaves those untouched.
        /// </summary>
        public const string MissingMetadataString = "Unknown";
        public const string Tagline = "Music for your business";
        public const string SearchFieldPlaceholder = "Search";
        /// <summary>
        /// NoListItemsDefaultLabel is the generic empty-list text. A list can offer its own
        /// instead, as SongListController does with NoSongsLabel through NoDataText.
        /// </summary>
        public const string NoListItemsDefaultLabel = "Nothing here yet.";
        public const string NoPlaylistsLabel = "No playlists yet.";
        public const string NoSongsLabel = "No songs yet.";
        public const string NoDownloadsLabel = "Everything has been downloaded.";
        public const string UntitledPlaylistName = "Untitled playlist";
        /// <summary>
        /// PlayAll reads "All Songs" with a capital S, unlike the "All songs" buttons in the Lists
        /// region. These are separate constants and change independently.
        /// </summary>
        public const string PlayAll = "All Songs";
        #endregion

        #region Menu
        /// <summary>
        /// ArtistListController takes MenuArtists as its title when it has no genre, and
        /// BPMListController always takes MenuBPM.
        /// </summary>
        public const string MenuPlaylists = "Playlists";
        public const string MenuSongs = "Songs";
        public const string MenuGenres = "Genres";
        public const string MenuFavourites = "Favourites";
        public const string MenuArtists = "Artists";
        public const string MenuAlbums = "Albums";
        public const string MenuBPM = "BPM";
        /// <summary>
        /// Members named Skip show Block wording on screen, here and in PlaybackSkipButtonLabel and
        /// PlaybackSkipAdded…, so search for both words when tracing this feature.
        /// </summary>
        public const string MenuSkipped = "Blocked Songs";
        public const string MenuDownloads = "Downloads";
        public const string MenuAccount = "Account";
        public const string MenuPreferences = "Preferences";
        public const string MenuContact = "Contact";
        public const string MenuAbout = "About";
        #endregion

        #region Log-in
        public const string LoginFormCaption = "Log in to your account";
        public const string LoginUsernameFieldPlaceholder = "Username";
        public const string LoginPasswordFieldPlaceholder = "Password";
        /// <summary>
        /// Three labels for the one log-in button, one for each state: Default before an attempt,
        /// Active during it and Success after it. "Logging in…" ends in a single ellipsis character
        /// rather than three full stops, as do the other texts that have one.
        /// </summary>
        public const string LoginButtonLabelDefault = "Log in";
        public const string LoginButtonLabelActive = "Logging in…";
        public const string LoginButtonLabelSuccess = "Logged in";
        public const string LoginInfoButtonLabel = "Don't have an account? Sign up";
        public const string LoginFailureAlertTitle = "Couldn't log in";
        public const string LoginFailureInvalidCredentials = "Check your username, password and internet connection, then try again.";
        public const string LoginFailureInvalidDevice = "This device isn't set up for your account yet. Please ask your head office to add it.";
        public const string LoginLocationServicesDisabledAlertTitle = "Location services are off";
        /// <summary>
        /// The {0} at the end is a whole further sentence, placed after the fixed one.
        /// </summary>
        public const string LoginLocationServicesDisabledAlertMessage = "Your account needs this device's location to play music. {0}";
        #endregion

        #region Lists
        public const string AllPlaylistsControllerTitle = "Playlists";
        public const string AddPlaylistButtonTitle = "New playlist";
        public const string SongListControllerTitle = "Songs";
        public const string AlbumListControllerTitle = "Albums";
        public const string AlbumListAllSongsButtonLabel = "All songs";
        public const string GenreListControllerTitle = "Genres";
        public const string SongsRepeatButtonLabel = "Repeat";
        public const string SongsShuffleButtonLabel = "Shuffle";
        /// <summary>
        /// {0} follows "Remove from"; for example, a playlist named "Lunch" gives "Remove from
        /// Lunch".
        /// </summary>
        public const string PlaylistDetailRemoveSongLabel = "Remove from {0}";
        public const string PlaylistDetailClearSongsAlertButtonLabel = "Clear songs";
        public const string PlaylistDetailDeletePlaylistAlertButtonLabel = "Delete playlist";
        public const string PlaylistDetailRenamePlaylistButtonTitle = "Rename playlist";
        public const string PlaylistEditAddSongsControllerTitle = "Add songs";
        public const string PlaylistEditAddAllSongsButtonLabel = "All songs";
        public const string PlaylistEditAddPlaylistsControllerTitle = "Add from playlists";
        public const string PlaylistEditAddPlaylistsButtonLabel = "Playlists";
        public const string PlaylistEditAddGenresControllerTitle = "Add from genres";
        public const string PlaylistEditAddGenresButtonLabel = "Genres";
        public const string PlaylistEditAddBPMRangesControllerTitle = "Add by BPM";
        public const string PlaylistEditAddBPMRangesButtonLabel = "BPM";
        public const string SearchControllerNoResults = "No results.";
        public const string SearchControllerResultTypeArtists = "Artists";
        public const string SearchControllerResultTypeAlbums = "Albums";
        public const string SearchControllerResultTypeSongs = "Songs";
        public const string SearchControllerResultTypePlaylists = "Playlists";
        /// <summary>
        /// The pair splits singular from plural, so the caller picks Single only for a count of
        /// one. With {0} = "Artists" and {1} = 1 it gives "Artists (1 result)"; with Multiple,
        /// "Songs" and 3 give "Songs (3 results)".
        /// </summary>
        public const string SearchControllerResultSectionTitleSingle = "{0} ({1} result)";
        public const string SearchControllerResultSectionTitleMultiple = "{0} ({1} results)";
        #endregion

        #region Playback
        public const string PlaybackMediaUnknownTitle = "Unknown title";
        public const string PlaybackMediaUnknownArtist = "Unknown artist";
        /// <summary>
        /// Position first, then total: 3 and 12 give "Track 3 of 12".
        /// </summary>
        public const string PlaybackTrackCount = "Track {0} of {1}";
        public const string PlaybackTrackFeatured = "Featured";
        public const string PlaybackTrackAdvertisement = "Advertisement";
        public const string PlaybackTrackJukeboxRequest = "Jukebox request";
        public const string PlaybackFavouriteButtonLabel = "Favourite";
        public const string PlaybackSkipButtonLabel = "Block";
        public const string PlaybackNoAudioOutputsAvailable = "No audio outputs available";
        public const string PlaybackNoMediaAlertTitle = "Nothing to play";
        public const string PlaybackNoMediaAlertMessage = "There are no downloaded songs to play yet.";
        public const string PlaybackErrorAlertTitle = "Playback problem";
        public const string PlaybackErrorAlertMessageInvalidPlaylist = "None of the songs in this playlist can be played.";
        public const string PlaybackFavouriteAddedAlertTitle = "Added to favourites";
        public const string PlaybackFavouriteAddedAlertMessage = "This song is now one of your favourites.";
        public const string PlaybackFavouriteRemovedAlertTitle = "Removed from favourites";
        public const string PlaybackFavouriteRemovedAlertMessage = "This song is no longer one of your favourites.";
        public const string PlaybackSkipAddedAlertTitle = "Song blocked";
        public const string PlaybackSkipAddedAlertMessage = "This song won't be played again.";
        /// <summary>
        /// Compressor settings labels. PlaybackSettingsCompressorSecondsValue is only the unit
        /// suffix "s", with no number or space of its own.
        /// </summary>
        public const string PlaybackSettingsCompressorOnOffLabel = "Compressor";
        public const string PlaybackSettingsCompressorThresholdLabel = "Threshold";
        public const string PlaybackSettingsCompressorRatioLabel = "Ratio";
        public const string PlaybackSettingsCompressorAttackLabel = "Attack";
        public const string PlaybackSettingsCompressorReleaseLabel = "Release";
        public const string PlaybackSettingsCompressorOutputGainLabel = "Output gain";
        public const string PlaybackSettingsCompressorSecondsValue = "s";
        /// <summary>
        /// Shown by ViewController.ShowKioskModeError, which SongListController calls instead of
        /// starting playback while PlaybackEngine has an active timeblock.
        /// </summary>
        public const string KioskModeAlertTitle = "Kiosk mode";
        public const string KioskModeAlertMessageInformational = "This player is in kiosk mode, so its controls are locked.";
        public const string ExitAlertTitle = "Music is playing";
        public const string ExitAlertMessage = "Closing the player will stop the music. Close it anyway?";
        public const string ExitAlertCancelButtonLabel = "Keep playing";
        public const string ExitAlertExitButtonLabel = "Close";
        #endregion

        #region Downloads
        public const string DownloadsControllerTitle = "Downloads";
        /// <summary>
        /// {0} sits right before the percent sign, so it takes a bare number. For example, 42 gives
        /// "42% " followed by whatever {1} is.
        /// </summary>
        public const string DownloadItemProgressLabel = "{0}% {1}";
        public const string DownloadPlaylistProgressLabelPending = "Waiting to download";
        public const string DownloadConnectivityAlertTitle = "Downloads paused";
        public const string DownloadConnectivityAlertMessage = "Downloads over a mobile connection are turned off for your account.";
        public const string DiskSpaceLimitReachedAlertTitle = "Disk full";
        public const string DiskSpaceLimitReachedAlertMessage = "There isn't enough free disk space to download more music.";
        #endregion

        #region Account
        public const string AccountControllerTitle = "Account";
        public const string AccountUserNameHeaderLabel = "Name";
        public const string AccountUserEmailHeaderLabel = "Email";
        public const string AccountUserPhoneHeaderLabel = "Phone";
        public const string AccountUserDeviceHeaderLabel = "Device";
        public const string AccountCompanyHeaderLabel = "Company";
        public const string AccountSubscriptionTypeHeaderLabel = "Subscription";
        public const string AccountSubscriptionTypeMonthlyLabel = "Monthly";
        public const string AccountSubscriptionTypeChainLabel = "Chain";
        public const string AccountEditButtonLabel = "Edit account";
        public const string AccountLogOutButtonLabel = "Log out";
        #endregion

        #region Preferences
        public const string PreferencesControllerTitle = "Preferences";
        public const string PreferencesCrossFadeToggleLabel = "Crossfade";
        /// <summary>
        /// For example, 12 gives "12 s".
        /// </summary>
        public const string PreferencesCrossfadeSliderMinMaxLabel = "{0} s";
        public const string PreferencesVolumeLevellingToggleLabel = "Volume levelling";
        public const string PreferencesVolumeLevellingSettingsHeader = "Volume levelling settings";
        #endregion

        #region Contact
        public const string ContactControllerTitle = "Contact";
        public const string ContactControllerSubtitle = "We're here to help.";
        public const string ContactControllerPhoneLabel = "Phone";
        /// <summary>
        /// The same number in two forms: the spaced one to display and the Callable one, with the
        /// same digits and no spaces. Change both together.
        /// </summary>
        public const string ContactControllerPhoneNumber = "1300 000 000";
        public const string ContactControllerPhoneNumberCallable = "1300000000";
        public const string ContactControllerEmailLabel = "Email";
        public const string ContactControllerEmailAddress = "info@support.example";
        public const string ContactControllerEmailSubject = "tordaVel Player support";
        public const string ContactControllerFormNameLabel = "Name";
        public const string ContactControllerFormEmailLabel = "Email";
        public const string ContactControllerFormCompanyLabel = "Company";
        public const string ContactControllerFormStoreLabel = "Store";
        public const string ContactControllerFormMessageLabel = "Message";
        public const string ContactControllerFormSendButtonLabel = "Send";
        /// <summary>
        /// Contact form alerts, in the order a send goes through: sending, then either sent or the
        /// validation failure. The validation failure text names the fields it requires, so it must
        /// change if those requirements change.
        /// </summary>
        public const string ContactControllerSendingsAlertTitle = "Sending…";
        public const string ContactControllerSendingsAlertMessage = "Your message is on its way.";
        public const string ContactControllerSuccessAlertTitle = "Message sent";
        public const string ContactControllerSuccessAlertMessage = "Thanks, we'll be in touch soon.";
        public const string ContactControllerValidationFailureAlertTitle = "Couldn't send";
        public const string ContactControllerValidationFailureAlertMessage = "Please fill in your name, email and message.";
        #endregion

        #region About
        public const string AboutControllerTitle = "About";
        public const string AboutVersion = "Version";
        public const string AboutDravoLioLabel = "Designed by DravoLio";
        public const string AboutSellaLorLabel = "Built by SellaLor";
        public const string AboutWelbeBexLabel = "Made with WelbeBex";
        public const string AboutSuperpoweredLabel = "Audio by Superpowered";
        public const string AboutCopyrightLabel = "© tordaVel. All rights reserved.";
        /// <summary>
        /// Two titles for one debug-mode toggle and two messages confirming its new state. Keep
        /// each Activate or Activated text paired with its Deactivate or Deactivated counterpart.
        /// </summary>
        public const string AboutDebugModeButtonTitleActivate = "Turn on debug mode";
        public const string AboutDebugModeButtonTitleDeactivate = "Turn off debug mode";
        public const string AboutDebugModeAlertActivatedMessage = "Debug mode is on.";
        public const string AboutDebugModeAlertDeactivatedMessage = "Debug mode is off.";
        #endregion
    }
}
